using System.Collections;
using Talvirio;
using Talvirio.Api;
using Talvirio.Api.Requests;
using Talvirio.Api.Responses;
using Engine;
using Facebook.Unity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TalvirioPersistence : IPersistence
{
    /////////////////////////////////////////////////////////////
    // CLASS VARIABLES
    /////////////////////////////////////////////////////////////

    /// <summary>
    /// The ObjectId of the loaded user on talvirio
    /// </summary>
    private string m_talvirioObjectId;

    private bool m_saveInProgress;

    private string m_sessionIdentifer;
    private User m_webUser;

    /////////////////////////////////////////////////////////////
    // CLASS METHODS
    /////////////////////////////////////////////////////////////

    //////////////////////////
    // PUBLIC
    //////////////////////////

    public TalvirioPersistence()
    {
        m_saveInProgress = false;
    }

    /// <summary>
    /// Saves the provided user to Talvirio.
    /// </summary>
    /// <param name="user"></param>
    /// <param name="onComplete"></param>
    public void SaveUser(User user, Action onComplete)
    {
        if (user == null || m_talvirioObjectId == null)
        {
            return;
        }

        if (m_talvirioObjectId == null)
        {
            TalvirioCore.Log("No ObjectId available to save the user to.");
            return;
        }
        if (m_webUser == null)
        {
            TalvirioCore.Log("No Web user loaded to save.");
            if (onComplete != null)
                onComplete();
            return;
        }
        if (m_saveInProgress)
        {
            TalvirioCore.Log("Save in progress; ignoring this one.");
            if (onComplete != null)
                onComplete();
            return;
        }

        m_saveInProgress = true;

        if (m_webUser.Exp >= user.Exp)
        {
            // Don't save unless there's been an xp gain.
            // This probably isn't the way we want to do this long-term (and the remote user should never have
            // more xp than the local user). 
            m_saveInProgress = false;
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        // We need to save the user as it was when it was _loaded_. So update the user that was loaded (if)
        // with just the _relevant_ values (restricting to only values we know should change, so xp).
        // Otherwise there can be cases where nested data gets removed, for example purchaseHistory.
        var webUserToSave = m_webUser;
        webUserToSave.Exp = user.Exp;
        webUserToSave.LastBundleConfig = null; // Don't bother with simple config stuff!
        webUserToSave.TournamentCollection = null; // Don't bother with tourneys cause we want those saved in native
        string gameData = JsonConvert.SerializeObject(webUserToSave);

        var saveRequest = new RocketUserSaveRequest
        {
            GameData = gameData,
            Migrated = true,
            SessionIdentifier = m_sessionIdentifer
        };

        TalvirioHandler handler = new TalvirioHandler((response) => OnSaveUserSuccess(response, onComplete), OnSaveUserFailure, OnSaveUserFailure);
        TalvirioCore.Api.SaveRemoteUser(m_talvirioObjectId, saveRequest, handler);
    }

    /// <summary>
    /// Loads the user.
    /// </summary>
    /// <param name="onComplete"></param>
    public void LoadUser(Action<User> onComplete)
    {
        UnityRunner.Instance.StartCoroutine(WaitForFacebook(onComplete));
    }

    /////////////////////////////////////////////////////////////
    // INTERNAL
    /////////////////////////////////////////////////////////////

    private void OnSaveUserSuccess(ITalvirioResponse response, Action onComplete)
    {
        m_saveInProgress = false;
        if (!(response is RocketUserSaveResponse))
        {
            Debug.LogError("Unrecognized response to LoadUser: " + response.GetType());
            return;
        }

        if (onComplete != null)
        {
            onComplete(); // "NO-PARAMS" Method
        }
    }

    private void OnSaveUserFailure(ErrorResponse obj)
    {
        m_saveInProgress = false;
        Debug.LogError(obj.Code + " " + obj.Error);
    }

    private IEnumerator WaitForFacebook(Action<User> onComplete)
    {
        while (true)
        {
            if (!FB.IsLoggedIn)
            {
                TalvirioCore.Log("Waiting for Facebook connect.");
                yield return new WaitForSeconds(1.0f);
            }
            else
            {
                break;
            }
        }

        // By the time we get here, FacebookManager has already synced the user to talvirio if necessary/possible.
        // So now we just need to load the sync'd data (or just load the locally cached data, if not)
        FacebookManager.Instance.LoadRemoteOrCachedUser((facebookUser) =>
        {
            LoadUser(facebookUser, onComplete);
        });
    }
    
    private void AuthenticateTalvirio(FBUser facebookUser, Action<User> onComplete)
    {
        RocketNetwork.OnAuthenticated += delegate
        {
            LoadUser(facebookUser, onComplete);
        };

        RocketNetwork.Authenticate();
    }

    private void LoadUser(FBUser facebookUser, Action<User> onComplete)
    {
        if (facebookUser == null || AccessToken.CurrentAccessToken == null || string.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString))
        {
            UnityEngine.Debug.LogError("Could not load facebook network data. Cannot load user from web.");
            onComplete(null);
            return;
        }

        RocketUserLoadRequest loadRequest = BuildLoadRequest(facebookUser);
        TalvirioHandler loadHandler = new TalvirioHandler((loadedResponse) => OnLoadUserSuccess(loadedResponse, onComplete),
            (loadError) =>
            {
                OnLoadUserFailure(loadError, loadRequest, onComplete);
            },
            (response) =>
            {
                TalvirioCore.Log("Timed out loading user from web, retrying...");
                LoadUser(facebookUser, onComplete);
            });

        TalvirioCore.Api.GetRemoteUser(loadRequest, loadHandler);
    }

    private static RocketUserLoadRequest BuildLoadRequest(FBUser facebookUser)
    {
        var sdkExpDate = AccessToken.CurrentAccessToken.ExpirationTime;
        if (sdkExpDate.Kind == DateTimeKind.Unspecified) // Assume UTC if they didn't specify
            sdkExpDate = DateTime.SpecifyKind(sdkExpDate, DateTimeKind.Utc); // New datetime and not setting the kind explicitly seems to have a weird issue that can cause the incorrect time to be set.

        NetworkAuthData authData = new NetworkAuthData
        {
            NetworkId = facebookUser.Id,
            AccessToken = AccessToken.CurrentAccessToken.TokenString,
            ExpirationDate = sdkExpDate
        };

        RocketUserLoadRequest loadRequest = new RocketUserLoadRequest
        {
            AuthNetwork = (int)RocketUser.AuthenticationType.Facebook,
            AuthData = authData
        };
        return loadRequest;
    }

    private void OnLoadUserFailure(ErrorResponse loadError, RocketUserLoadRequest rocketUserLoadRequest, Action<User> onComplete)
    {
        if (loadError.Code == 404)
        {
            // The user hasn't logged into talvirio in this game, but we probably have them registered on the webservice so
            // Login a new user.
            LoginUser(rocketUserLoadRequest, onComplete);
        }
        else
        {
            Debug.LogError(loadError.Code + " " + loadError.Error);
            onComplete(null);
        }
    }

    private void LoginUser(RocketUserLoadRequest rocketUserLoadRequest, Action<User> onComplete)
    {
        // Create the user on Talvirio using this RocketUserLoadRequest will also 
        // log them in
        TalvirioHandler loginHandler = new TalvirioHandler((loadedResponse) => OnLoadUserSuccess(loadedResponse, onComplete),
            (loginError) => { OnCreateUserFailure(loginError, onComplete); },
            (response) =>
            {
                TalvirioCore.Log("Timed out creating user from web, retrying...");
                LoginUser(rocketUserLoadRequest, onComplete);
            });

        TalvirioCore.Api.CreateRemoteUser(rocketUserLoadRequest, loginHandler);
    }

    private void OnLoadUserSuccess(ITalvirioResponse response, Action<User> onComplete)
    {
        if (!(response is RocketUserLoadResponse))
        {
            UnityEngine.Debug.LogError("Unrecognized response to LoadUser: " + response.GetType());
            return;
        }

        RocketUserLoadResponse loadResponse = (RocketUserLoadResponse)response;

        m_talvirioObjectId = loadResponse.User.ObjectId;
        m_sessionIdentifer = loadResponse.SessionIdentifier;

        User userToReturn = ParseUser(loadResponse);

        if (userToReturn != null && UserManager.Instance.User != null)
        {
            // Save a copy of the user we just loaded so we can keep track of things like ensuring
            // their credits don't go down on subsequence save calls.
            m_webUser = userToReturn.ToSavableDeepCopy();
        }

        onComplete(userToReturn);
    }

    private static User ParseUser(RocketUserLoadResponse loadResponse)
    {
        User returnUser = null;
        try
        {
            returnUser = loadResponse.User.GameData != null ? JsonConvert.DeserializeObject<User>(loadResponse.User.GameData) : null;
            if (returnUser != null && UserManager.Instance.User != null && returnUser.Exp > UserManager.Instance.User.Exp)
            {
                UserManager.Instance.User.Exp = returnUser.Exp;
                UserManager.Instance.User.CheckLevelUp(true);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Could not deserialize user data! " + e.Message);
        }

        return returnUser;
    }

    private void OnCreateUserFailure(ErrorResponse obj, Action<User> onComplete)
    {
        Debug.LogError(obj.Code + " " + obj.Error);
        onComplete(null);
    }

    public static void GetOrCreateFacebookUser(Action<IPersistence, User> onComplete, Action onFailure)
    {
        FacebookManager.Instance.LoadRemoteOrCachedUser((facebookUser) =>
        {
            if (facebookUser == null || AccessToken.CurrentAccessToken == null || string.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString))
            {
                UnityEngine.Debug.LogError("Could not load facebook network data. Cannot load user from web.");
                onFailure();
                return;
            }
            RocketUserLoadRequest loadRequest = BuildLoadRequest(facebookUser);
            TalvirioHandler loadHandler = new TalvirioHandler((response) => HandleFBSyncUserResponse(onComplete, response),
                (loadError) =>
                {
                    if (loadError.Code == 404)
                    {
                        TalvirioCore.Api.CreateRemoteUser(loadRequest, new TalvirioHandler((response) => HandleFBSyncUserResponse(onComplete, response),
                                (createError) =>
                                {
                                    onFailure();
                                },
                                (timeout) =>
                                {
                                    onFailure();
                                }));
                    }
                    else
                    {
                        Debug.LogError(loadError.Code + " " + loadError.Error);
                        onFailure();
                    }
                },
                (response) =>
                {
                    onFailure();
                });
            TalvirioCore.Api.GetRemoteUser(loadRequest, loadHandler);
        });
    }
    
    private static void HandleFBSyncUserResponse(Action<IPersistence, User> onComplete, ITalvirioResponse response)
    {
        if (!(response is RocketUserLoadResponse))
        {
            UnityEngine.Debug.LogError("Unrecognized response to LoadUser: " + response.GetType());
            return;
        }

        RocketUserLoadResponse loadResponse = (RocketUserLoadResponse)response;

        User parsedUser = ParseUser(loadResponse);
        if (parsedUser == null && loadResponse.User.GameData != null)
        {
            // The saved progress is there but can't be read: no new user may be saved over it.
            if (onComplete != null)
            {
                onComplete(null, null);
            }
            return;
        }

        User resultUser = CreateUserIfNull(parsedUser);

        TalvirioPersistence persistence = new TalvirioPersistence();
        persistence.m_webUser = resultUser.ToSavableDeepCopy();
        persistence.m_talvirioObjectId = loadResponse.User.ObjectId;
        persistence.m_sessionIdentifer = loadResponse.SessionIdentifier;

        if (onComplete != null)
        {
            onComplete(persistence, resultUser);
        }
    }

    private static User CreateUserIfNull(User user)
    {
        if (user == null)
        {
            TalvirioCore.Log("No user loaded. Creating new remote user.");
            StatsManager.Instance.LogEvent("NewUser", new Dictionary<string, object>(), false, 0, false);
            user = new User();
            user.Credits = PlatformConstants.StartingCredits;
            UserManager.EnsureSetup(user);
            user.SetupNewUser(false);
        }
        else // Parsed ok
        {
            TalvirioCore.Log("Loading existing remote user.");
            StatsManager.Instance.LogEvent("ExistingUser", new Dictionary<string, object>(), false, 0, false);
        }
        return user;
    }
}
