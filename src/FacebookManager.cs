using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Single shared instance that caches the local user, friend lists and incoming requests in memory
/// for the session.
/// </summary>
public class FacebookManager 
{
	private static readonly TimeSpan TimeoutPeriod = TimeSpan.FromSeconds(15);
  
    // Graph path for the local user with their app friends and invitable friends
    private const string mUserQuery = "me"
                    + "?fields="
                    + "id,first_name,name,gender,email,age_range,"
                    + "friends.limit(1500).fields(first_name,name,id,context,picture.width(128).height(128))," // A list of user's friends that have also logged into this app
                    + "invitable_friends.limit(1500).fields(first_name,name,id,context,picture.width(128).height(128))" // A list of user's friends that can receive apprequests
                    ;
    
    // Graph path for a user's incoming requests
    private const string mRequestAllQuery = "me/apprequests?access_token=";
	/// <summary>
	/// Request ids deleted this session, so requests the server still returns after a delete are
	/// hidden from callers and deleted again.
	/// </summary>
	private readonly HashSet<string> requestsAcceptedThisSession;
    
    private FacebookManager()
    {
		Requests = new List<FBRequest>();
		requestsAcceptedThisSession = new HashSet<string>();
    }

    // Static reference to the shared instance of FacebookManager
		private static FacebookManager mInstance;

    // Static entry point for the FacebookManager. Allows for Lazy loading of the FacebookManager object
    /// <summary>
    /// The instance.
    /// </summary>
    public static FacebookManager Instance
    {
      get { return mInstance ?? (mInstance = new FacebookManager()); }
    }

    // A user's remote or cached data
    public FBUser LocalUser { get; private set; }

    // A user's friends that also use the app
    private List<FBUser> AppFriends { get; set; }

    // A user's non app friends
    private List<FBUser> NonAppFriends { get; set; }
    
    // A user's remote or cached incoming app requests
	private List<FBRequest> Requests { get; set; }

    /// <summary>
    /// Sends the gift.
    /// </summary>
    /// <param name="openGraphId">Open graph identifier.</param>
    /// <param name="message">Message.</param>
    /// <param name="to">To.</param>
    /// <param name="title">Title.</param>
    /// <param name="data">Data.</param>
    /// <param name="onSuccess">On success.</param>
    public void SendGift(string openGraphId, string message, string[] to, string title = "", string data = "", Action onSuccess = null)
    {
        // The attempt is logged before the dialog opens, so each cancel, success or failure event
        // pairs with one attempt carrying the same id, count and recipients. "to" must not be
        // null, since its length is read here.
        StatsManager.Instance.LogEvent("FacebookGiftSendAttempt", new Dictionary<string, object>()
        {
            {"id", openGraphId},
            {"amount", to.Length},
            {"friendIds", to}
        });

        FB.AppRequest(
            message,
            OGActionType.TURN,
            null,
            to,
            data, // Arbitrary data for internal management / tracking, separate to logging
            title,
            delegate(IAppRequestResult r)
            {
                Debug.Log("Sent AppRequest");
                var response = r.ResultDictionary;
                // A dismissed dialog reports no error, so cancellation is read from the
                // "cancelled" flag; onSuccess runs only when neither an error nor a cancel is
                // reported.
                if (string.IsNullOrEmpty(r.Error))
                {
                    // Check if pop-up was dismissed
                    if (response != null && response.ContainsKey("cancelled") && Convert.ToBoolean(response["cancelled"]))
                    {
                        // Send cancel event
                        StatsManager.Instance.LogEvent("FacebookGiftCancelled", new Dictionary<string, object>()
                        {
                            {"id", openGraphId},
                            {"amount", to.Length},
                            {"friendIds", to}
                        });
                    }
                    else
                    {
                        // Send success event
                        StatsManager.Instance.LogEvent("FacebookGiftSent", new Dictionary<string, object>()
                        {
                            {"id", openGraphId},
                            {"amount", to.Length},
                            {"friendIds", to}
                        });

                        // Callback - Success
                        if (onSuccess != null)
                        {
                            onSuccess();
                        }
                    }
                }
                else
                {
                    // Send fail event
                    StatsManager.Instance.LogEvent("FacebookGiftSendFailed", new Dictionary<string, object>()
                    {
                        {"id", openGraphId},
                        {"amount", to.Length},
                        {"friendIds", to}
                    });
                }
            }
        );
    }

    /// <summary>
    /// Gets facebook requests.
    /// </summary>
	public void GetRequests(Action<List<FBRequest>> callback, bool allowCache = true)
    {
        // A cached non-empty list is returned right away; an empty cache or allowCache false
        // always reloads, so an account with no requests hits the network on every call.
        if (Requests != null && Requests.Count > 0 && allowCache)
        {
            FilterRequests(callback);
        }
        else
        {
            UnityRunner.Instance.StartCoroutine(LoadUserRequests(
                delegate
                {
					FilterRequests(callback);
                }
            )
            );
        }
    }

	private void FilterRequests(Action<List<FBRequest>> callback)
	{
		if (callback != null)
		{
			if (Requests != null && requestsAcceptedThisSession != null)
			{
				// Requests deleted this session are left out; the callback gets a new list, so
				// changing it does not touch the cache.
				var requests = Requests.FindAll(request => !requestsAcceptedThisSession.Contains(request.Id));
			    callback(requests);
			}
			else
			{
				// The callback is always invoked with a list, empty when nothing is loaded.
				callback(new List<FBRequest>());
			}
        }
	}

	/// <summary>
	/// The local cache and the session set change before the server replies, so the request
	/// disappears from later results even if the delete fails.
	/// </summary>
	public void DeleteRequest(string requestId)
	{
		if (string.IsNullOrEmpty(requestId))
		{
			return;
		}
		if (Requests != null && Requests.Count > 0)
		{
			FBRequest removeMe = Requests.FirstOrDefault((r) => {return r.Id == requestId;});
			if (removeMe != null)
			{
				Requests.Remove(removeMe);
			}
		}
		if (!requestsAcceptedThisSession.Contains(requestId))
		{
			requestsAcceptedThisSession.Add(requestId);
		}
		FB.API(requestId, HttpMethod.DELETE, delegate(IGraphResult result)
        {
            if (string.IsNullOrEmpty(result.Error))
            {
				// success!
                return;
            }
			// Other errors are only logged; a failed delete is not retried and its id stays in the
			// session set.
			if (!result.Error.Contains("#803"))// Check for Tolerable "Some of the aliases you requested do not exist" warnings from facebook
			{
				Debug.LogWarning(result.Error);
			}
        });
	}

	public void DeleteAllRequests()
	{
		// ToList copies first, because DeleteRequest removes items from Requests during the loop.
		foreach (var request in Requests.ToList())
		{
			DeleteRequest(request.Id);
		}
	}

    /// <summary>
    /// Gets the friends.
    /// </summary>
    /// <param name="callback">Callback.</param>
	public void GetFriends(Action<List<FBUser>> callback)
    {
        // Once LocalUser is loaded, friends are served from it without reloading; a failed load
        // passes null to the callback.
        if (LocalUser != null)
        {
            // Callback
            if (callback != null)
            {
                callback(LocalUser.Friends);
            }
        }
        else
        {
            UnityRunner.Instance.StartCoroutine(LoadLocalUser(
                delegate(FBUser u)
                {
                    // Callback
                    if (callback != null)
                    {
                        callback(LocalUser == null ? null : LocalUser.Friends);
                    }
                }
            )
            );
        }
    }

	/// <summary>
	/// Gets the app friends.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void GetAppFriends(Action<List<FBUser>> callback)
	{
		if (AppFriends != null)
		{

			// Callback
			if (callback != null)
			{
				callback(AppFriends);
			}
		}
		else
		{
			UnityRunner.Instance.StartCoroutine(LoadLocalUser(
				delegate(FBUser u)
				{
					// Callback
					if (callback != null)
					{
						// A failed load gives an empty list rather than null, unlike GetFriends.
						callback((AppFriends ?? new List<FBUser>()));
					}
				}
			)
			);
		}
	}
		

	/// <summary>
	/// Gets the non app friends.
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void GetNonAppFriends(Action<List<FBUser>> callback)
	{
		if (NonAppFriends != null)
		{

			// Callback
			if (callback != null)
			{
				callback(NonAppFriends);
			}
		}
		else
		{
			UnityRunner.Instance.StartCoroutine(LoadLocalUser(
				delegate(FBUser u)
				{
					// Callback
					if (callback != null)
					{
						callback((NonAppFriends ?? new List<FBUser>()));
					}
				}
			)
			);
		}
	}

	/// <summary>
	/// Check if we have a certain permission.
	/// </summary>
	/// <param name="permission">Permission.</param>
	/// <param name="callback">Callback.</param>
	public void CheckPermission(string permission, Action<FBPermissionResult> callback)
	{
		// The callback runs exactly once: Granted or Declined for a matching entry, NotAsked for
		// an error, no entry, or any other status.
		FB.API ("/me/permissions", HttpMethod.GET, fbResult => {

			if (!string.IsNullOrEmpty (fbResult.Error)) {
			
				Debug.Log ("Error Response:\n" + fbResult.Error);
			}
			else
			{
				Debug.Log ("Get user's permissions was successful!");
				Debug.Log ("Result: " + fbResult.RawResult);


				var result = fbResult.ResultDictionary;

				var data = (List<object>)result ["data"];

				foreach(Dictionary<string, object> item in data)
				{
					if((string)item["permission"] == permission)
					{
						string permissionStatus = (string)item["status"];

						if(permissionStatus == "granted")
						{
							callback(FBPermissionResult.Granted);
							return;
						} 
						else if(permissionStatus == "declined")
						{
							callback(FBPermissionResult.Declined);
							return;
						}
					}
				}
			}

			// Callback - Didn't find the permission or something else went wrong, treat it as not asked for
			callback(FBPermissionResult.NotAsked);
		});
	}

    /// <summary>
    /// Loads the remote or in memory cached facebook friend requests.
    /// </summary>
    /// <returns>The user requests.</returns>
    /// <param name="onComplete">On complete.</param>
    IEnumerator LoadUserRequests(Action onComplete)
    {
        // Download Remote User
        bool waiting = true;
        // Without an access token no call is made, so the loop below waits the full 15 seconds and
        // then completes with no requests.
        IDictionary<string, object> requestsJson = null;
        if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
        {
            FB.API(mRequestAllQuery + AccessToken.CurrentAccessToken.TokenString, Facebook.Unity.HttpMethod.GET, r =>
            {
                if (string.IsNullOrEmpty(r.Error))
                {
                    requestsJson = r.ResultDictionary;
                }
                else
                {
                    Debug.LogWarning(r.Error);
                }
                waiting = false;
            });
        }

		// Cleared before the response arrives, so a caller reading the cache during the wait sees
		// an empty list.
		Requests.Clear();

        // Wait till complete or timeout
        DateTime timeout = DateTime.UtcNow + TimeoutPeriod;
        // A call that never answers is abandoned after 15 seconds; a later reply still sets the
        // locals but is not read.
        while (waiting && DateTime.UtcNow < timeout)
        {
            yield return null;
        }

        // User data is missing or invalid
        if (requestsJson == null || requestsJson.Count == 0)
        {
            // onComplete runs on this path too, so callers learn of timeouts and errors; the cache
            // stays empty.
            if (onComplete != null)
            {
                onComplete();
            }
            yield break;
        }

        Debug.Log("FB Requests:\n" + requestsJson);

        List<object> requestList = null;
        if (requestsJson.ContainsKey("data"))
        {
            requestList = requestsJson["data"] as List<object>;
        }
        if (requestList == null)
        {
            Debug.LogWarning("Failed to parse request data from FB");
        }
        else if (requestList.Count > 0)
        {
            for (int i = 0; i < requestList.Count; i++)
            {
                var req = requestList[i] as Dictionary<string, object>;
                if (req == null)
                {
                    continue;
                }
                FBRequest request = FBRequest.FromData(req);
				// A request the server still returns after it was accepted is deleted again
				// instead of cached.
				if (requestsAcceptedThisSession.Contains(request.Id))
				{
					DeleteRequest(request.Id);
				}
				else
				{
					Requests.Add(request);
				}
            }
        }

        if (onComplete != null)
        {
            onComplete();
        }
    }

    /// <summary>
    /// Loads the remote or in memory cached local user.
    /// </summary>
    /// <returns>The local user.</returns>
    /// <param name="onComplete">On complete.</param>
    public void LoadRemoteOrCachedUser(Action<FBUser> onComplete)
    {
        if (onComplete == null)
        {
            return;
        }

		if (LocalUser != null)	
		{
			onComplete (LocalUser);
			return;
		}
			
		UnityRunner.Instance.StartCoroutine(LoadLocalUser(onComplete));
    }

    /// <summary>
    /// Always fetches from the server and replaces LocalUser and both friend lists; on timeout or
    /// error the previous values stay and onComplete gets null.
    /// </summary>
    public IEnumerator LoadLocalUser(Action<FBUser> onComplete)
    {
        // Download Remote User
        bool waiting = true;
        IDictionary<string, object> userData = null;
		FB.API(mUserQuery, HttpMethod.GET, r =>
            {
                if (string.IsNullOrEmpty(r.Error))
                {
                    userData = r.ResultDictionary;
                }
                else
                {
                    Debug.LogWarning(r.Error);
                }
                waiting = false;
            });

        // Wait till complete or timeout
        DateTime timeout = DateTime.UtcNow + TimeoutPeriod;
        while (waiting && DateTime.UtcNow < timeout)
        {
            yield return null;
        }

        // User data is missing or invalid
        if (userData == null || userData.Count == 0)
        {
            if (onComplete != null)
            {
                onComplete(null);
            }
            yield break;
        }

        // populate the local user here ...
        LocalUser = FBUser.FromData(userData);

		// get the user's invitable friends
		NonAppFriends = (userData.ContainsKey ("invitable_friends") ? FBUser.ParseFriends (userData ["invitable_friends"] as Dictionary<string, object>) : new List<FBUser> ());

		// get the user's appfriends
		AppFriends = (userData.ContainsKey ("friends") ? FBUser.ParseFriends (userData ["friends"] as Dictionary<string, object>) : new List<FBUser> ());
			
        // LocalUser.Friends merges both lists, while AppFriends and NonAppFriends hold separately
        // parsed copies of the same entries.
        if (onComplete != null)
        {
            onComplete(LocalUser);
        }
    }
    
    /// <summary>
    /// Builds a 140 by 140 picture URL from the id alone, with no Graph call.
    /// </summary>
    public static string GenerateFBImageURL ( string fbid ) 
    {
      return ( "https://graph.facebook.com/" + fbid + "/picture?type=large&height=140&width=140" );
    }
}
