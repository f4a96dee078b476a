/*
 * Wraps a REST backend for Unity coroutines. RPObject and RPUser hold a JSON-shaped dictionary,
 * build an RPRequest from a filtered copy of it, and hand that request to the RPConnector
 * singleton. SendRequest adds the key and session headers, posts the serialized body, and stores
 * the error and response text back on the request. Callers run these IEnumerators through
 * UnityRunner's StartCoroutine and read results only after the nested coroutine finishes.
 * RPUser.CurrentUser, set by a successful login, is shared state that makes later requests carry
 * its session token.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;
using UnityEngine.Networking;

namespace RocketParse {
	public class RPCloud {
	}

	public class RPConnector {
		protected static RPConnector instance = null;
		protected string applicationID;
		protected string platformKey;

		public RPConnector() {
			// If no ParseConfig is found, both keys stay null and SendRequest passes them on as
			// header values unchanged.
			ParseConfig config = PlatformConstants.GetConfig<ParseConfig>();
			if (config != null) {
				applicationID = config.ApplicationKey;
				platformKey = config.DotNetKey;
			}
		}

		public static RPConnector Instance {
			get {
				if(instance == null) {
					instance = new RPConnector();
				}
				return instance;
			}
		}

		/// <summary>
		/// Sends a request to an RPRequest target.
		/// </summary>
		public IEnumerator SendRequest(RPRequest request) {
			request.SetHeader("X-Parse-Application-Id", applicationID);

			string platformHeader = "X-Parse-Windows-Key";
			request.SetHeader(platformHeader, platformKey);

			// Only a current user with a non-empty token adds the session header, so requests made
			// before login go without it.
			if(RPUser.CurrentUser != null && !string.IsNullOrEmpty(RPUser.CurrentUser.SessionToken)) {
				request.SetHeader("X-Parse-Session-Token", RPUser.CurrentUser.SessionToken);
			}

			// The verb here is always POST and request.Method is not read, so the intended GET or
			// PUT travels in the body's _method field.
			var www = new UnityWebRequest(request.URL, "POST");
			www.uploadHandler = new UploadHandlerRaw(System.Text.Encoding.UTF8.GetBytes(request.PostData));
			www.downloadHandler = new DownloadHandlerBuffer();

			foreach(var kvp in request.Headers) {
				www.SetRequestHeader(kvp.Key, kvp.Value);
			}

			yield return www.Send();

			// Results are copied even when the transfer failed, so callers need to look at
			// request.Error as well as the parsed body.
			request.SetResults(www);
		}
	}

	public class RPObject {
		protected Dictionary<string, object> data;

		public RPObject() {
			this.data = new Dictionary<string, object>();
		}

		public RPObject(string json) {
			// If the JSON is not an object, the cast yields null and any later key access on this
			// instance throws.
			this.data = Json.Deserialize(json) as Dictionary<string, object>;
		}

		public RPObject(Dictionary<string, object> jsonData) {
			this.data = jsonData;
		}

		public RPObject(string className, Dictionary<string, object> jsonData) {
			this.data = jsonData;
			this.ClassName = className;
		}

		public object this[string key] {
			get {
				// Reading a missing key throws KeyNotFoundException, so check ContainsKey first.
				return data[key];
			}
			set {
				data[key] = value;
			}
		}

		public string ObjectId {
			get {
				if(data.ContainsKey("objectId")) {
					return data["objectId"] as string;
				} else {
					Debug.Log("Asked for null ObjectId from RPObject.");
					return null;
				}
			}
		}

		public string ClassName {
			get {
				if(data.ContainsKey("className")) {
					return data["className"] as string;
				} else {
					Debug.Log("Asked for className for parse object that doesn't have one.");
					return null;
				}
			}
			set {
				if(data.ContainsKey("className")) {
					Debug.LogWarning("WARNING: You are changing the className of an existing Parse object from: " +
						data["className"] + " to: " + value + " and you should probably reconsider.");
				}
				data["className"] = value;
			}
		}

		public bool ContainsKey(string key) {
			return data.ContainsKey(key);
		}

		/// <summary>
		/// For example, with ClassName "Score" and no objectId this posts to /classes/Score; once
		/// objectId "abc" exists it targets /classes/Score/abc with _method PUT.
		/// </summary>
		public IEnumerator Save(Action onComplete = null) {
			string saveUrl = "/classes/" + ClassName + "/" + ObjectId;
			string method = "PUT";
			//If we don't have an ObjectId, we go for a asimple post instead
			if(string.IsNullOrEmpty(ObjectId)) {
				method = "POST";
				saveUrl = "/classes/" + ClassName;
			}

			// Clone the data dictionary before we add the method
			Dictionary<string, object> dataCopy = new Dictionary<string, object>(data);

			dataCopy["_method"] = method;
			dataCopy["_noBody"] = false;
			// Timestamps, username and the local className key are left out of the body, and
			// className only shapes the URL.
			if(dataCopy.ContainsKey("createdAt")) {
				dataCopy.Remove("createdAt");
			}
			if(dataCopy.ContainsKey("updatedAt")) {
				dataCopy.Remove("updatedAt");
			}
			if(dataCopy.ContainsKey("username")) {
				dataCopy.Remove("username");
			}
			if(dataCopy.ContainsKey("className")) {
				dataCopy.Remove("className");
			}

			RPRequest request = new RPRequest(saveUrl, dataCopy);

			Coroutine pending = UnityRunner.Instance.StartCoroutine(RPConnector.Instance.SendRequest(request));
			yield return pending;

			Debug.Log(request.ResponseBody);
			Dictionary<string, object> responseDict = Json.Deserialize(request.ResponseBody) as Dictionary<string, object>;
			if(responseDict != null && responseDict.ContainsKey("objectId")) {
				// Storing the returned objectId after a create makes the next Save an update
				// rather than a second create.
				data["objectId"] = responseDict["objectId"];
			}

			if(onComplete != null) {
				onComplete();
			}
		}

		public static IEnumerator GetWhere(string className, Dictionary<string, object> whereConstraints, Action<RPRequest, RPObject> onComplete) {
			string whereString = null;
			if(whereConstraints != null) {
				// For example, {"name":"Bob"} becomes %7B%22name%22:%22Bob%22%7D; with null
				// constraints the URL ends in a bare ?where=.
				whereString = Uri.EscapeUriString(Json.Serialize(whereConstraints));
			}

			Dictionary<string, object> requestData = new Dictionary<string, object> {
				{ "_method", "GET" },
				{ "_noBody", true }
			};

			Debug.Log("Retrieving: /classes/" + className + "?where=" + whereString);
			RPRequest request = new RPRequest("/classes/" + className + "?where=" + whereString, requestData);

			Coroutine pending = UnityRunner.Instance.StartCoroutine(RPConnector.Instance.SendRequest(request));
			yield return pending;

			Debug.Log(request.ResponseBody);
			Dictionary<string, object> responseDict = Json.Deserialize(request.ResponseBody) as Dictionary<string, object>;
			// An unparseable response or a missing results array gives onComplete a null object,
			// and only the first match is returned even when several come back.
			List<object> results = (responseDict != null && responseDict.ContainsKey("results")) ? responseDict["results"] as List<object> : new List<object>();
			RPObject firstResult = results.Count > 0 ? new RPObject(className, results[0] as Dictionary<string, object>) : null;

			if(onComplete != null) {
				onComplete(request, firstResult);
			}
		}

		public static Dictionary<string, object> ParseDateTime(DateTime dt) {
			// Builds the {"__type":"Date","iso":...} shape in round-trip "o" format, which can be
			// assigned through the indexer before Save.
			return new Dictionary<string, object> {
				{ "iso", dt.ToString("o") },
				{ "__type", "Date" }
			};
		}
	}

	public class RPRequest {
		public const string BASE_URL = "https://api.parse.com/1";

		protected Dictionary<string, string> headers;
		protected string method;
		protected string urlSuffix;

		protected Dictionary<string, object> postData;

		protected string error;
		protected string responseBody;

		public RPRequest(string targetSuffix, Dictionary<string, object> data) {
			urlSuffix = targetSuffix;

			headers = new Dictionary<string, string>();
			headers["Content-Type"] = "application/json";

			method = "POST";

			// A null body becomes an empty dictionary, which serializes to {}.
			postData = (data != null) ? data : new Dictionary<string, object>();
		}

		public Dictionary<string, string> Headers {
			get {
				return headers;
			}
		}

		public string Method {
			get {
				return method;
			}
		}

		public string URL {
			get {
				return BASE_URL + urlSuffix;
			}
		}

		public string PostData {
			get {
				// The body is serialized on each read, so later changes to the dictionary appear
				// in it.
				return Json.Serialize(postData);
			}
		}

		public string Error {
			get {
				return error;
			}
		}

		public string ResponseBody {
			get {
				return responseBody;
			}
		}

		public void SetHeader(string headerKey, string headerValue) {
			Headers[headerKey] = headerValue;
		}

		public void SetResults(UnityWebRequest inst) {
			error = inst.error;
			responseBody = inst.downloadHandler.text;
		}
	}

	public class RPUser : RPObject {
		protected string sessionToken;

		public RPUser() {
		}

		public RPUser(string json) : base(json) {
			// The token is moved out of data so that Save's copy never sends it back as a field.
			if(data.ContainsKey("sessionToken")) {
				sessionToken = data["sessionToken"] as string;
				data.Remove("sessionToken");
			}

			if(data.ContainsKey("authData")) {
				data.Remove("authData");
			}
		}

		// On successful login, this will store the user object.
		public static RPUser CurrentUser {
			get;
			set;
		}

		public string SessionToken {
			get {
				return sessionToken;
			}
		}

		/// <summary>
		/// Logs in a user through the facebook auth data.
		/// </summary>
		public static IEnumerator LoginViaFacebook(string fbUserId, string fbAccessToken, DateTime accessTokenExpiresAt, Action<RPRequest, RPUser> onComplete) {
			Dictionary<string, object> body = new Dictionary<string, object> {
				{ "authData", new Dictionary<string, object> {
						{
							"facebook", new Dictionary<string, object> {
								{ "id", fbUserId },
								{ "access_token", fbAccessToken },
								{ "expiration_date", accessTokenExpiresAt.ToString("o") }
							}
						}
					}
				}
			};

			RPRequest request = new RPRequest("/classes/_User", body);
			var user = null as RPUser;
			do {
				Coroutine pending = UnityRunner.Instance.StartCoroutine(RPConnector.Instance.SendRequest(request));
				yield return pending;

				try {
					user = new RPUser(request.ResponseBody);
					// Either a transport error or an "error" key in the JSON counts as failure:
					// user is reset to null and onComplete receives null.
					if(request.Error != null || user.ContainsKey("error")) {
						Debug.LogError("Error logging in user: " + (request.Error ?? user["error"]));
						user = null;
						break;
					}
					CurrentUser = user;
				} catch(Exception e) {
					Debug.LogError("Error processing response for user: " + e);
					Debug.LogError("Response was: " + request.ResponseBody);
					break;
				}
			} while(user == null);

			onComplete(request, user);
		}

		/// <summary>
		/// Declared without override, so it hides RPObject.Save: a call through an RPObject-typed
		/// reference runs the base version instead.
		/// </summary>
		public IEnumerator Save(Action onComplete) {
			// Only users with an objectId, as filled in by a login response, can be saved;
			// otherwise onComplete runs at once and nothing is sent.
			if(string.IsNullOrEmpty(ObjectId)) {
				Debug.LogError("RocketParse can't save user that wasn't retrieved by login!");
				onComplete();
				yield break;
			}

			Dictionary<string, object> dataCopy = new Dictionary<string, object>(data);
			dataCopy["_method"] = "PUT";
			dataCopy["_noBody"] = false;
			if(dataCopy.ContainsKey("createdAt")) {
				dataCopy.Remove("createdAt");
			}
			if(dataCopy.ContainsKey("updatedAt")) {
				dataCopy.Remove("updatedAt");
			}
			if(dataCopy.ContainsKey("username")) {
				dataCopy.Remove("username");
			}

			RPRequest request = new RPRequest("/classes/_User/" + ObjectId, dataCopy);

			Coroutine pending = UnityRunner.Instance.StartCoroutine(RPConnector.Instance.SendRequest(request));
			yield return pending;

			// The response is never read, so onComplete runs whether or not the update succeeded.
			onComplete();
		}
	}
}
