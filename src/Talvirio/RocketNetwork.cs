/*
 * Keeps one static identity for the player with the Rocket backend and keeps this game's progress
 * in step with it. Authenticate starts a coroutine that waits for the local user and, for Facebook
 * users, for the Facebook login. ConnectInternal then sends an identify request made of the device
 * id plus any Facebook token. On success the responses fill the shared static data (session, id,
 * per-game data, aggregate and email addresses), which is also written to the cache. The
 * TotalSpend, VipTier and Level setters only raise this game's values and send saves. Saves are
 * tracked in a bounded pending list, and a 401/403 save failure clears that list and authenticates
 * again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Talvirio.Api;
using Talvirio.Api.Requests;
using Talvirio.Api.Responses;
using Facebook.Unity;
using UnityEngine;

namespace Talvirio
{
    public static class RocketNetwork
    {
        /// <summary>
        /// Values placed in AuthNetwork for the two kinds of entries in the identify request.
        /// </summary>
        const int FacebookNetworkId = 1;
        const int DeviceNetworkId = 2;

        static bool s_holdingSaveForInit;
        /// <summary>
        /// With more than this many saves pending, the oldest is signalled and dropped before a new
        /// save is added, so at most five stay tracked after each add.
        /// </summary>
        const int MaxSavesPending = 4;

        /// <summary>
        /// Invalid is set only when identify fails with code 400. In that state every property
        /// setter ignores its writes.
        /// </summary>
        public enum State
        {
            NotAuthenticated,
            Authenticating,
            Authenticated,
            Invalid,
        }

        /// <summary>
        /// Handle of the identify call in flight. Every identify callback clears it, and
        /// Authenticate invokes it with a reason before starting over.
        /// </summary>
        static TalvirioCancelable s_authenticationHandle;
        /// <summary>
        /// Set while a refresh is in flight, and it blocks further Refresh calls until a refresh
        /// callback clears it.
        /// </summary>
        static TalvirioCancelable s_refreshRequest;

        /// <summary>
        /// Copied from the user's IsFBUser on each wait pass. If it is false for a user who is now
        /// a Facebook user, Authenticate allows a second identify pass that includes the Facebook
        /// token.
        /// </summary>
        static bool s_authenticatingWithFacebook;

        public static event System.Action OnAuthenticated;

        public static State AuthenticationState = State.NotAuthenticated;

        /// <summary>
        /// Save handles in the order they were sent. Each one is removed when its callback fires,
        /// and Refresh does nothing while any remain.
        /// </summary>
        static readonly LinkedList<TalvirioCancelable> s_pendingSaves = new LinkedList<TalvirioCancelable>();

        public static List<string> EmailAddresses { get; private set; }
        /// <summary>
        /// This game's own values: the field-wise maximum of local stats and server data. The
        /// setters write here, and every save sends a snapshot of it.
        /// </summary>
        public static NetworkGameData GameData { get; private set; }
        /// <summary>
        /// Aggregate across all games, built by MergeNetworkData or restored from cache. The public
        /// getters read from here, not from GameData.
        /// </summary>
        public static NetworkGameData NetworkData { get; private set; }
        /// <summary>
        /// Keyed by network code as the server returns it, not by local game name.
        /// </summary>
        public static Dictionary<string, NetworkGameData> AllGameData { get; private set; }
        public static string SessionToken { get; private set; }
        public static string Id { get; private set; }
        public static string InstalationId { get; private set; }

        /// <summary>
        /// Returns an empty map without an Id, only RocketId when there is no NetworkData, and
        /// otherwise six entries.
        /// </summary>
        public static Dictionary<string, object> GetNetworkStats()
        {
            var stats = new Dictionary<string, object>();

            if (string.IsNullOrEmpty(Id))
            {
                return stats;
            }

            stats["RocketId"] = Id;

            if (NetworkData == null)
            {
                return stats;
            }

            stats["NetworkTotalSpend"] = NetworkData.TotalSpend;
            stats["NetworkVipTier"] = NetworkData.VipTier;
            stats["NetworkLevel"] = NetworkData.Level;
            stats["NetworkPayerChurnProbability"] = NetworkData.PayerChurnProbability;
            stats["NetworkMedianWallet"] = NetworkData.MedianWallet;

            return stats;
        }

        public static bool HasPlayedGame(string name)
        {
            if (string.IsNullOrEmpty(name) || AllGameData == null)
            {
                return false;
            }


            // A name with a mapping in GameToNetworkCodes is looked up by its network code, and
            // any other name is used as the key directly.
            var network_id = name;

            if (TalvirioConfig.GameToNetworkCodes.ContainsKey(name))
            {
                network_id = TalvirioConfig.GameToNetworkCodes[name];
            }

            return AllGameData.ContainsKey(network_id);
        }

        /// <summary>
        /// Uses the same name-to-code mapping as HasPlayedGame, and returns null for an empty name,
        /// missing data or an unknown code.
        /// </summary>
        public static NetworkGameData GetGameData(string name)
        {
            if (string.IsNullOrEmpty(name) || AllGameData == null)
            {
                return null;
            }

            var network_id = name;

            if (TalvirioConfig.GameToNetworkCodes.ContainsKey(name))
            {
                network_id = TalvirioConfig.GameToNetworkCodes[name];
            }

            return AllGameData.ContainsKey(network_id)
                ? AllGameData[network_id]
                : null;
        }

        public static void Authenticate()
        {
            // Re-entry past NotAuthenticated goes on only for a Facebook user whose last pass did
            // not use Facebook, so a device-only identity can be upgraded once Facebook connects.
            if (AuthenticationState != State.NotAuthenticated)
            {
                if (!UserManager.Instance.User.IsFBUser || s_authenticatingWithFacebook)
                {
                    TalvirioCore.Log("Attempting to reauth when already authed. (" + AuthenticationState + ", " + UserManager.Instance.User.IsFBUser + ", " + s_authenticatingWithFacebook + ")");
                    return;
                }
            }

            // Signals the earlier identify call before a new one is stored, so only one handle is
            // tracked.
            if (s_authenticationHandle != null)
            {
                s_authenticationHandle("Reauthenticating with new ids.");
            }

            TalvirioCore.Log("Authenticating with the Rocket Network");

            AuthenticationState = State.Authenticating;

            // Runs as a coroutine because it may need to wait for the user and for the Facebook
            // login.
            UnityRunner.Instance.StartCoroutine(WaitForUserInitialization());
        }

        /// <summary>
        /// Restores each cached field only when the cache has a value. It changes neither
        /// AuthenticationState nor GameData, so the getters work before any network reply.
        /// </summary>
        public static void InitFromCache()
        {
            if (!string.IsNullOrEmpty(TalvirioCore.Cache.Data.RocketId))
            {
                Id = TalvirioCore.Cache.Data.RocketId;
            }

            if (!string.IsNullOrEmpty(TalvirioCore.Cache.Data.InstallationId))
            {
                InstalationId = TalvirioCore.Cache.Data.InstallationId;
            }

            if (TalvirioCore.Cache.Data.NetworkData != null)
            {
                NetworkData = NetworkGameData.Copy(TalvirioCore.Cache.Data.NetworkData);
            }

            if (TalvirioCore.Cache.Data.EmailAddresses != null)
            {
                EmailAddresses = new List<string>(TalvirioCore.Cache.Data.EmailAddresses);
            }
        }

        /// <summary>
        /// Polls once a second until a user exists and is either not a Facebook user or is logged
        /// in to FB. A Facebook user without a loaded LocalUser is loaded first, through
        /// OnFacebookConnect.
        /// </summary>
        public static IEnumerator WaitForUserInitialization()
        {
            while (true)
            {
                if (UserManager.Instance.User == null)
                {
                    TalvirioCore.Log("Waiting for user initialization");
                    yield return new WaitForSeconds(1);
                    continue;
                }

                s_authenticatingWithFacebook = UserManager.Instance.User.IsFBUser;

                if (s_authenticatingWithFacebook)
                {
                    TalvirioCore.Log("Authing with Facebook");
                }

                if (UserManager.Instance.User.IsFBUser && !FB.IsLoggedIn)
                {
                    TalvirioCore.Log("Waiting for Facebook connect");

                    yield return new WaitForSeconds(1);
                    continue;
                }

                break;
            }

            if (UserManager.Instance.User.IsFBUser && FacebookManager.Instance.LocalUser == null)
            {
                FacebookManager.Instance.LoadRemoteOrCachedUser(OnFacebookConnect);
            }
            else
            {
                ConnectInternal();
            }
        }

        /// <summary>
        /// If loading still left LocalUser null, the whole wait is restarted, so the load is
        /// retried on each pass.
        /// </summary>
        static void OnFacebookConnect(FBUser obj)
        {
            if (FacebookManager.Instance.LocalUser == null)
            {
                UnityRunner.Instance.StartCoroutine(WaitForUserInitialization());
                return;
            }

            ConnectInternal();
        }

        static void ConnectInternal()
        {
            var deviceId = RocketAmplitude.Instance.getDeviceId();

            // Without a device id no request is sent. Going back to NotAuthenticated lets the next
            // setter or Authenticate call try again.
            if (string.IsNullOrEmpty(deviceId))
            {
                TalvirioCore.Log("Device id is null.");
                AuthenticationState = State.NotAuthenticated;
                return;
            }

            RocketIdentifyRequest.NetworkData deviceData = new RocketIdentifyRequest.NetworkData
            {
                AuthNetwork = DeviceNetworkId,
                AuthData = new NetworkAuthData
                {
                    NetworkId = deviceId,
                    AccessToken = null,
                    ExpirationDate = null
                }
            };

            RocketIdentifyRequest.NetworkData[] networkIds;

            // A Facebook entry, placed before the device entry, is added only when the local FB
            // user and a non-empty token are both present. Otherwise only the device entry is
            // sent.
            if (UserManager.Instance.User == null || UserManager.Instance.User.IsFBUser)
            {
                if (FacebookManager.Instance.LocalUser != null && AccessToken.CurrentAccessToken != null &&
                    !string.IsNullOrEmpty(AccessToken.CurrentAccessToken.TokenString))
                {
                    TalvirioCore.Log("Got Facebook data");
                
                    FBUser fbUser = FacebookManager.Instance.LocalUser;
                    AccessToken fbToken = AccessToken.CurrentAccessToken;

                    DateTime expDate = fbToken.ExpirationTime;
                    // A time of Unspecified kind is tagged as UTC and its clock value is not
                    // shifted. Local and Utc times pass through as they are.
                    if (expDate.Kind == DateTimeKind.Unspecified)
                    {
                        expDate = DateTime.SpecifyKind(expDate, DateTimeKind.Utc);
                    }

                    RocketIdentifyRequest.NetworkData facebookData = new RocketIdentifyRequest.NetworkData
                    {
                        AuthNetwork = FacebookNetworkId,
                        AuthData = new NetworkAuthData
                        {
                            NetworkId = fbUser.Id,
                            AccessToken = fbToken.TokenString,
                            ExpirationDate = expDate
                        }
                    };

                    networkIds = new[] { facebookData, deviceData };
                }
                else
                {
                    networkIds = new[] { deviceData };
                }
            }
            else
            {
                networkIds = new[] { deviceData };
            }

            RocketIdentifyRequest request = new RocketIdentifyRequest
            {
                Ids = networkIds
            };

            s_authenticationHandle = TalvirioCore.Api.IdentifyRocketAccount(request, new TalvirioHandler(OnIdentifySuccess, OnIdentifyError, OnIdentifyTimeout));
        }

        /// <summary>
        /// On a timeout the state stays Authenticating and the full wait-and-connect cycle runs
        /// again.
        /// </summary>
        static void OnIdentifyTimeout(ErrorResponse obj)
        {
            s_authenticationHandle = null;

            UnityRunner.Instance.StartCoroutine(WaitForUserInitialization());
        }

        static void OnIdentifyError(ErrorResponse obj)
        {
            s_authenticationHandle = null;
            Debug.LogError(obj.Code + " " + obj.Error);
            // Code 400 makes the account Invalid, so later writes are ignored. Any other code
            // returns to NotAuthenticated, so the next setter starts authentication again.
            AuthenticationState = obj.Code == 400
                ? State.Invalid
                : State.NotAuthenticated;
        }

        static void OnIdentifySuccess(ITalvirioResponse obj)
        {
            s_authenticationHandle = null;

            if (!(obj is RocketNetworkResponse))
            {
                Debug.LogError("Unrecognized response to RocketIdentify: " + obj.GetType());
                AuthenticationState = State.NotAuthenticated;
                return;
            }

            RocketNetworkResponse response = (RocketNetworkResponse)obj;
            
            // Set before UpdateNetworkData because InitializeGameData may call
            // CheckAuthenticationAndSave, which sends only in the Authenticated state.
            // OnAuthenticated listeners then see the fresh data.
            AuthenticationState = State.Authenticated;

            UpdateNetworkData(response);

            if (OnAuthenticated != null)
            {
                OnAuthenticated();
            }

            SendDeviceRegistration();
        }

        /// <summary>
        /// Registers the push token only when a PushHandler exists and has a token. Nothing retries
        /// this otherwise.
        /// </summary>
        static void SendDeviceRegistration()
        {
            if (PushHandler.Instance == null)
            {
                return;
            }

            var token = PushHandler.Instance.DeviceToken;

            if (string.IsNullOrEmpty(token))
            {
                return;
            }
            
            DeviceRegisterRequest request = new DeviceRegisterRequest
            {
                PushToken = token,
                AppVersion = PlatformConstants.GAME_VERSION,
                AppPlatform = "android"
            };

            // Timeout and error share one handler.
            TalvirioCore.Api.RegisterDevice(request, new TalvirioHandler(OnRegisterSuccess, OnRegisterError, OnRegisterError));
        }

        static void OnRegisterError(ErrorResponse obj)
        {
            // Errors with code int.MinValue are dropped without logging. The save and refresh
            // handlers treat them the same way.
            if (obj.Code == int.MinValue)
            {
                return;
            }

            Debug.LogError(obj.Code + " " + obj.Error);
        }

        static void OnRegisterSuccess(ITalvirioResponse obj)
        {
            // Runs before the type check, so even an unrecognized response is recorded as
            // registered.
            PushHandler.Instance.RecordStatsPushRegistered();

            if (!(obj is DeviceRegisterResponse))
            {
                Debug.LogError("Unrecognized response to DeviceRegister: " + obj.GetType());
                return;
            }

            DeviceRegisterResponse response = (DeviceRegisterResponse) obj;

            InstalationId = response.Id;

            TalvirioCore.Log("Registered device token: " + response.PushToken + " to installation id: " + InstalationId);

            TalvirioCore.Cache.UpdateInstallationId(InstalationId);
        }

        public static bool PayerStatus
        {
            // True when the aggregate spend over all games is above zero.
            get { return TotalSpend > 0.0f; }
        }

        /// <summary>
        /// The getter reads the aggregate NetworkData, while the setter raises this game's
        /// GameData. A new value shows in the getter only after a save response is merged.
        /// </summary>
        public static float TotalSpend 
        {
            get { return NetworkData != null ? NetworkData.TotalSpend : 0; }
            set
            {
                if (AuthenticationState == State.Invalid)
                {
                    return;
                }

                // Before authentication the write is dropped. It only triggers Authenticate, or
                // nothing while authentication is already running.
                if (AuthenticationState != State.Authenticated)
                {
                    CheckAuthenticationAndSave();
                    return;
                }

                // Values only go up. With GameData.TotalSpend at 10, setting 5 does nothing, while
                // setting 12 stores 12 and sends a save.
                if (value <= GameData.TotalSpend)
                {
                    return;
                }

                GameData.TotalSpend = value;

                CheckAuthenticationAndSave();
            }
        }
        /// <summary>
        /// Follows the same rules as TotalSpend: no writes when Invalid, dropped writes before
        /// authentication, and increases only.
        /// </summary>
        public static int VipTier
        {
            get { return NetworkData != null ? NetworkData.VipTier : 0; }
            set
            {
                if (AuthenticationState == State.Invalid)
                {
                    return;
                }

                if (AuthenticationState != State.Authenticated)
                {
                    CheckAuthenticationAndSave();
                    return;
                }

                if (value <= GameData.VipTier)
                {
                    return;
                }

                GameData.VipTier = value;

                CheckAuthenticationAndSave();
            }
        }
        public static int Level
        {
            // Returns 1 without network data, while InitializeGameData uses 0 as its local
            // default.
            get { return NetworkData != null ? NetworkData.Level : 1; }
            set
            {
                if (AuthenticationState == State.Invalid)
                {
                    return;
                }

                if (AuthenticationState != State.Authenticated)
                {
                    CheckAuthenticationAndSave();
                    return;
                }

                if (value <= GameData.Level)
                {
                    return;
                }

                GameData.Level = value;

                CheckAuthenticationAndSave();
            }
        }

        /// <summary>
        /// Read-only, and taken only from the current game's entry in MergeNetworkData.
        /// </summary>
        public static double PayerChurnProbability
        {
            get { return NetworkData != null ? NetworkData.PayerChurnProbability : 0; }
        }

        public static double MedianWallet
        {
            get { return NetworkData != null ? NetworkData.MedianWallet : 0; }
        }

        /// <summary>
        /// Box that lets the callbacks reach a handle that exists only after SaveRocketAccount
        /// returns. The lambdas capture the container, not the handle.
        /// </summary>
        class SaveHandleContainer
        {
            public TalvirioCancelable SaveHandle { get; set; }
        }

        /// <summary>
        /// NotAuthenticated starts authentication and sends no save. Authenticating and Invalid do
        /// nothing. Authenticated sends the full GameData snapshot.
        /// </summary>
        static void CheckAuthenticationAndSave()
        {
            switch (AuthenticationState)
            {
                case State.NotAuthenticated:
                    Authenticate();
                    break;
                case State.Authenticated:
                {
                    // With five saves pending, a sixth signals the oldest with a reason and
                    // removes it, so five stay tracked.
                    if (s_pendingSaves.Count > MaxSavesPending)
                    {
                        s_pendingSaves.First.Value("too many saves pending!");
                        s_pendingSaves.RemoveFirst();
                    }

                    var request = new RocketSaveRequest
                    {
                        TotalSpend = GameData.TotalSpend,
                        Level = GameData.Level,
                        VipTier = GameData.VipTier,
                        PayerChurnProbability = GameData.PayerChurnProbability,
                        MedianWallet = GameData.MedianWallet
                    };

                    var container = new SaveHandleContainer();

                    System.Action<ErrorResponse> errorHandler = error => OnSaveFailure(container, error);

                    container.SaveHandle = TalvirioCore.Api.SaveRocketAccount(request, new TalvirioHandler(response => OnSaveSuccess(container, response), errorHandler, errorHandler));
                    s_pendingSaves.AddLast(container.SaveHandle);
                    break;
                }
            }
        }

        /// <summary>
        /// A 401 or 403 signals and clears every other pending save and any refresh. The state
        /// check means only the first failing save resets the state and authenticates again, while
        /// later ones find it already changed.
        /// </summary>
        static void OnSaveFailure(SaveHandleContainer container, ErrorResponse obj)
        {
            s_pendingSaves.Remove(container.SaveHandle);

            if (obj.Code == 401 || obj.Code == 403)
            {
                TalvirioCore.Log(obj.Error);
                foreach (var handle in s_pendingSaves)
                {
                    handle("authentication error");
                }
                s_pendingSaves.Clear();

                if (s_refreshRequest != null)
                {
                    s_refreshRequest("authentication error");
                }

                if (AuthenticationState != State.Authenticated)
                {
                    return;
                }

                AuthenticationState = State.NotAuthenticated;

                Authenticate();
            }
            else if (obj.Code != int.MinValue)
            {
                Debug.LogError(obj.Code + " " + obj.Error);
            }
        }

        /// <summary>
        /// The save response carries the full account, so it replaces the session, id and all game
        /// data.
        /// </summary>
        static void OnSaveSuccess(SaveHandleContainer container, ITalvirioResponse obj)
        {
            s_pendingSaves.Remove(container.SaveHandle);

            if (!(obj is RocketNetworkResponse))
            {
                Debug.LogError("Unrecognized response to RocketSave: " + obj.GetType());
                return;
            }

            RocketNetworkResponse response = (RocketNetworkResponse)obj;
            UpdateNetworkData(response);
        }

        /// <summary>
        /// Runs only when authenticated, with no refresh in flight and no saves pending. Each save
        /// success already merges fresh data through UpdateNetworkData.
        /// </summary>
        public static void Refresh()
        {
            if (AuthenticationState != State.Authenticated || s_refreshRequest != null || s_pendingSaves.Count > 0)
            {
                return;
            }

            s_refreshRequest = TalvirioCore.Api.GetRocketAccount(new TalvirioHandler(OnRefreshSuccess, OnRefreshFailure, OnRefreshFailure));
        }

        private static void OnRefreshFailure(ErrorResponse obj)
        {
            s_refreshRequest = null;

            // Only 401 leads to authenticating again here. A 403 on refresh is just logged, unlike
            // on save.
            if (obj.Code == 401)
            {
                TalvirioCore.Log(obj.Error);

                foreach (var handle in s_pendingSaves)
                {
                    handle("authentication error");
                }
                s_pendingSaves.Clear();

                if (AuthenticationState != State.Authenticated)
                {
                    return;
                }

                AuthenticationState = State.NotAuthenticated;

                Authenticate();
            }
            else if (obj.Code != int.MinValue)
            {
                Debug.LogError(obj.Code + " " + obj.Error);
            }
        }

        private static void OnRefreshSuccess(ITalvirioResponse obj)
        {
            s_refreshRequest = null;

            if (!(obj is RocketNetworkResponse))
            {
                Debug.LogError("Unrecognized response to RocketSave: " + obj.GetType());
                return;
            }

            RocketNetworkResponse response = (RocketNetworkResponse)obj;
            UpdateNetworkData(response);
        }

        /// <summary>
        /// Replaces session token and id, rebuilds the game data, keeps the ids of EMAIL network
        /// entries as addresses, then caches the id, aggregate and emails. The cache is written
        /// after the rebuild, so it gets the new aggregate.
        /// </summary>
        static void UpdateNetworkData(RocketNetworkResponse response)
        {
            SessionToken = response.SessionToken;
            Id = response.Id;
            UpdateNetworkGameData(response.NetworkData);

            EmailAddresses = response.NetworkIds.Where(nid => nid.Network == RocketNetworkResponse.NetworkId.EMAIL)
                .Select(nid => nid.Id)
                .ToList();

            TalvirioCore.Cache.UpdateRocketId(Id);
            TalvirioCore.Cache.UpdateNetworkData(NetworkData);
            TalvirioCore.Cache.UpdateEmailAddresses(EmailAddresses);
        }

        static void UpdateNetworkGameData(Dictionary<string, NetworkGameData> networkGameData)
        {
            // The server map replaces the old one as a whole before GameData and NetworkData are
            // rebuilt from it.
            AllGameData = networkGameData;

            InitializeGameData();

            MergeNetworkData();
        }

        /// <summary>
        /// Local user stats serve as defaults, and missing user or stats count as zero. With a
        /// server entry for AppId, each field takes the larger of the two values.
        /// </summary>
        static void InitializeGameData()
        {
            Engine.User user = UserManager.Instance.User;

            NetworkGameData defaults = new NetworkGameData
            {
                TotalSpend = user != null ? (user.Stats != null ? (float)user.Stats.TotalSpend : 0f) : 0f,
                VipTier = user != null ? user.CalculateVIPTier() : 0,
                Level = user != null ? user.Level.LevelNum : 0,
                PayerChurnProbability = 0,
                MedianWallet = 0,
            };

            if (AllGameData.ContainsKey(TalvirioCore.Config.AppId))
            {
                var d = AllGameData[TalvirioCore.Config.AppId];
                GameData = new NetworkGameData
                {
                    TotalSpend = Math.Max(defaults.TotalSpend, d.TotalSpend),
                    Level = Math.Max(defaults.Level, d.Level),
                    VipTier = Math.Max(defaults.VipTier, d.VipTier),
                    PayerChurnProbability = Math.Max(defaults.PayerChurnProbability, d.PayerChurnProbability),
                    MedianWallet = Math.Max(defaults.MedianWallet, d.MedianWallet),
                };

                // A save is sent only if local values beat the server's. For example, local level
                // 12 against server level 10 gives GameData level 12, so a save is sent. Churn and
                // wallet are left out of this check.
                if (GameData.TotalSpend > d.TotalSpend ||
                    GameData.Level > d.Level ||
                    GameData.VipTier > d.VipTier)
                {
                    CheckAuthenticationAndSave();
                }
            }
            else
            {
                // With no server entry for this app, the local defaults are always saved.
                GameData = defaults;

                CheckAuthenticationAndSave();
            }
        }

        /// <summary>
        /// Sums TotalSpend and takes the largest Level and VipTier over every game. For example,
        /// entries with spend 5 and level 20 and with spend 3 and level 40 give spend 8 and level
        /// 40.
        /// </summary>
        static void MergeNetworkData()
        {
            NetworkGameData d = new NetworkGameData();

            var game_id = string.Empty;

            // Without a mapping for APP_PREFIX, game_id stays empty, and churn and wallet keep the
            // values of a new NetworkGameData.
            if (TalvirioConfig.GameToNetworkCodes.ContainsKey(PlatformConstants.APP_PREFIX))
            {
                game_id = TalvirioConfig.GameToNetworkCodes[PlatformConstants.APP_PREFIX];
            }

            foreach (KeyValuePair<string, NetworkGameData> appIdNetworkGameDataPair in AllGameData)
            {
                var gameData = appIdNetworkGameDataPair.Value;

                d.TotalSpend += gameData.TotalSpend;
                d.Level = Math.Max(gameData.Level, d.Level);
                d.VipTier = Math.Max(gameData.VipTier, d.VipTier);

                if (appIdNetworkGameDataPair.Key == game_id)
                {
                    d.PayerChurnProbability = gameData.PayerChurnProbability;
                    d.MedianWallet = gameData.MedianWallet;
                }
            }

            NetworkData = d;
        }
    }
}
