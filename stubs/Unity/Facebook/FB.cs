// Stand-in for the Facebook SDK: FB.Init succeeds; a login succeeds only for the GAME_FB_USER user, and lasts while the
// setting names that user; graph calls and app requests answer from that user's data.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn
		{
			get { return FacebookGraph.HasSession(); }
		}

		/// <summary>
		/// Init completes synchronously here: IsInitialized is set and onInitComplete runs before
		/// returning.
		/// </summary>
		public static void Init(string appId, bool cookie = true, bool logging = true, bool status = true, bool xfbml = false, bool frictionlessRequests = true, string authResponse = null, string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
		{
			UnityEngine.Debug.Log("[Facebook] Init " + appId);
			IsInitialized = true;
			if (onInitComplete != null)
			{
				onInitComplete();
			}
		}

		public static void ActivateApp()
		{
			UnityEngine.Debug.Log("[Facebook] ActivateApp");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			FacebookResult result;
			JObject user = IsInitialized ? FacebookGraph.ReadUserFile() : null;
			// Where the SDK throws when Init was skipped, this stub hands the callback a failure
			// result instead.
			if (!IsInitialized)
			{
				result = FacebookResult.Failure(0, "FB.Init() has not been called.");
			}
			else if (user == null)
			{
				// No login dialog is shown; without a readable GAME_FB_USER file that has an id,
				// the login reports cancelled.
				result = new FacebookResult(new JObject { ["cancelled"] = true });
			}
			else
			{
				FacebookGraph.SignIn(user, permissions);
				var token = new AccessToken(Guid.NewGuid().ToString("N"), (string)user["id"], DateTime.UtcNow.AddDays(60));
				AccessToken.CurrentAccessToken = token;
				result = new FacebookResult(new JObject
				{
					["access_token"] = token.TokenString,
					["user_id"] = token.UserId,
					["expiration_timestamp"] = new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds(),
					["granted_permissions"] = new JArray(FacebookGraph.Permissions.ToArray()),
					["declined_permissions"] = new JArray(),
				});
			}
			UnityEngine.Debug.Log("[Facebook] Login: " + result.RawResult);
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null)
		{
			FacebookResult result = FacebookGraph.Call(query, method);
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void AppRequest(string message, OGActionType actionType, string objectId, IEnumerable<string> to, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			FacebookResult result = FacebookGraph.SendRequest(message, to);
			if (callback != null)
			{
				callback(result);
			}
		}

		public static void GetAppLink(FacebookDelegate<IAppLinkResult> callback)
		{
			if (callback != null)
			{
				callback(new FacebookResult(new JObject { ["did_complete"] = true }));
			}
		}

		public static void LogPurchase(float logPurchase)
		{
			UnityEngine.Debug.Log("[Facebook] LogPurchase " + logPurchase);
		}

		public static class Mobile
		{
			public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
			{
				GetAppLink(callback);
			}
		}
	}
}
