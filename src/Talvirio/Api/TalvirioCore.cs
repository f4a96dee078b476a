/*
 * Builds, queues and runs HTTP calls from a Unity client to a remote backend, plus one fetch of a
 * remote config file. Each method in Api composes a URL, then SendInternal wraps the request with
 * its verb, response-type map, timeout and authentication flag. SendRequest turns that into a
 * WebRequestGenerator, which holds either a query-string URL (GET) or a JSON body, and hands it to
 * the Runner. Runner is a MonoBehaviour that, each frame, moves requests between its pending,
 * awaiting-authentication, in-flight and retry collections, applies timeouts and backoff, and
 * reports outcomes to the caller's handler. Start must run before any call, since it creates the
 * Runner and the Cache.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Talvirio.Api.Requests;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Talvirio.Api
{
  public static class TalvirioCore
  {
    public const string ClientVersion = "1.0";
    private static readonly Encoding s_jsonEncoding = Encoding.UTF8;
    private const string Platform = "Android";

    /// <summary>
    /// Built once when the class is first used, so the Unity version, game version and client
    /// version are read only at that moment.
    /// </summary>
    private static readonly string s_userAgent =
        "Talvirio Unity " + Application.unityVersion + " Client " + PlatformConstants.GAME_VERSION + "/" + ClientVersion + " " + Platform;

    /// <summary>
    /// Assigned by Start; every queued request goes through this instance, so calls made before
    /// Start would dereference null.
    /// </summary>
    private static Runner s_requestRunner;

    public static LocalFileCache Cache { get; private set; }

    public static class Api
    {
      /// <summary>
      /// Identify user IDs in rocket and talvirio
      /// </summary>
      public static TalvirioCancelable IdentifyRocketAccount(
        RocketIdentifyRequest request,
        TalvirioHandler handler,
        float timeout = -1)
      {
        // Sent with authentication off, so SendRequest queues it at once instead of holding it
        // until a session exists.
        string url = Config.ServerBaseUrl + "/1/accounts/identify";

        Log("Call to IdentifyRocketAccount");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          RocketIdentifyRequest.Responses,
          handler,
          timeout,
          false);
      }

      public static TalvirioCancelable SaveRocketAccount(RocketSaveRequest request, TalvirioHandler handler, float timeout = -1f)
      {
        string url = Config.ServerBaseUrl + "/1/accounts/save";

        Log("Call to SaveRocketAccount");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          RocketSaveRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable GetRocketAccount(TalvirioHandler handler)
      {
        string url = Config.ServerBaseUrl + "/1/accounts/me";

        Log("Call to GetRocketAccount");
        // Passes -1, so SendInternal substitutes Config.DefaultTimeout; as a GET, the empty
        // request's public properties (if any) become the query string.
        return SendInternal(
          url,
          TalvirioVerb.Get,
          new RocketGetRequest(),
          RocketGetRequest.Responses,
          handler,
          -1,
          true);
      }

      public static TalvirioCancelable SubmitEmailAddress(SubmitEmailAddressRequest request, TalvirioHandler handler, float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/1/accounts/email";

        Log("Call to SubmitEmailAddress");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          SubmitEmailAddressRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable RegisterDevice(DeviceRegisterRequest request, TalvirioHandler handler, float timeout = -1)
      {
        var verb = TalvirioVerb.Post;
        var url = Config.ServerBaseUrl + "/1/devices";

        // Reads the cache created in Start; a stored installation id turns this into an update of
        // that device (PUT to /1/devices/{id}), otherwise a POST creates one.
        var installationId = Cache.Data.InstallationId;
        if (!string.IsNullOrEmpty(installationId))
        {
          verb = TalvirioVerb.Put;
          url += "/" + installationId;
        }

        Log("Call to RegisterDevice");
        return SendInternal(
          url,
          verb,
          request,
          DeviceRegisterRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable ClaimIncentive(
        string linkId,
        TalvirioHandler handler,
        float timeout = -1)
      {
        // linkId is appended as a path segment exactly as passed.
        string url = Config.ServerBaseUrl + "/1/incentives/links/" + linkId;

        Log("Call to ClaimIncentive");
        return SendInternal(
          url,
          TalvirioVerb.Put,
          new ClaimIncentiveRequest(),
          ClaimIncentiveRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable LinkMarqueeRewards(LinkMarqueeRewardsRequest request, TalvirioHandler handler, float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/1/marquee/link";

        Log("Call to LinkMarqueeRewards");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          LinkMarqueeRewardsRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable GetMarqueeRewards(string playerId, TalvirioHandler handler, float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/1/marquee/info/" + playerId;

        Log("Call to GetMarqueeRewards");
        return SendInternal(
          url,
          TalvirioVerb.Get,
          new GetMarqueeRewardsRequest(),
          GetMarqueeRewardsRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable GetTournamentLeaderboard(
        string bracket,
        string gameUserId,
        TalvirioHandler handler,
        float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/1/tournaments/" + bracket + "/" + gameUserId;

        Log("Call to GetTournamentLeaderboard");
        return SendInternal(
          url,
          TalvirioVerb.Get,
          new GetTournamentLeaderboardRequest(),
          GetTournamentLeaderboardRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable UpdateTournamentScore(
        string bracket,
        UpdateTournamentScoreRequest request,
        TalvirioHandler handler,
        float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/1/tournaments/" + bracket + "/results";

        Log("Call to UpdateTournamentScore");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          UpdateTournamentScoreRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable GetTournamentPlayer(string gameUserId, TalvirioHandler handler, float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/1/tournaments/players/" + gameUserId;

        Log("Call to GetTournamentPlayer");
        return SendInternal(
          url,
          TalvirioVerb.Get,
          new GetTournamentPlayerRequest(),
          GetTournamentPlayerRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable CreateTournamentPlayer(
        CreateTournamentPlayerRequest request,
        TalvirioHandler handler,
        float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/1/tournaments/players";

        Log("Call to CreateTournamentPlayer");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          CreateTournamentPlayerRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable UpdateTournamentPlayer(
        UpdateTournamentPlayerRequest request,
        TalvirioHandler handler,
        float timeout = -1)
      {
        // The id is read before it is cleared, because it moves from the body into the URL path.
        string gameUserId = request.TournamentPlayer.GameUserId;
        // remove gameUserId from post body
        var tournamentPlayer = request.TournamentPlayer;
        tournamentPlayer.GameUserId = null;
        // Writing the copy back makes the cleared id take effect whether TournamentPlayer is a
        // value type or a reference type; the caller's request object is changed too.
        request.TournamentPlayer = tournamentPlayer;

        string url = Config.ServerBaseUrl + "/1/tournaments/players/" + gameUserId;

        Log("Call to UpdateTournamentPlayer");
        return SendInternal(
          url,
          TalvirioVerb.Put,
          request,
          UpdateTournamentPlayerRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable GetRemoteUser(RocketUserLoadRequest request, TalvirioHandler handler, float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/1/login";

        Log("Call to GetRemoteUser");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          RocketUserLoadRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable CreateRemoteUser(RocketUserLoadRequest request, TalvirioHandler handler, float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/1/users";

        Log("Call to CreateRemoteUser");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          RocketUserLoadRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable SaveRemoteUser(string userId, RocketUserSaveRequest request, TalvirioHandler handler, float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/1/users/" + userId;

        Log("Call to SaveRemoteUser");
        return SendInternal(
          url,
          TalvirioVerb.Put,
          request,
          RocketUserSaveRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable GetNetworkConfig(TalvirioHandler handler)
      {
        // Not authenticated and with the default timeout, so it can run before any login; the URL
        // gains a per-second query parameter.
        string url = FormatS3LinkForCacheBusting(PlatformConstants.REMOTE_BASE + "/CrossGameConfig/1/CrossGameConfig.txt");

        Log("Call to GetNetworkConfig");
        return SendInternal(
          url,
          TalvirioVerb.Get,
          new NetworkConfigRequest(),
          NetworkConfigRequest.Responses,
          handler,
          -1,
          false);
      }

      public static TalvirioCancelable VerifyApplePurchase(VerifyApplePurchaseRequest request, TalvirioHandler handler, float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/2/purchases/verify/apple";

        Log("Call to VerifyApplePurchase");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          VerifyApplePurchaseRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable VerifyGooglePurchase(VerifyGooglePurchaseRequest request, TalvirioHandler handler, float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/2/purchases/verify/google";

        Log("Call to VerifyGooglePurchase");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          VerifyGooglePurchaseRequest.Responses,
          handler,
          timeout,
          true);
      }

      public static TalvirioCancelable VerifyAmazonPurchase(VerifyAmazonPurchaseRequest request, TalvirioHandler handler, float timeout = -1)
      {
        string url = Config.ServerBaseUrl + "/2/purchases/verify/amazon";

        Log("Call to VerifyAmazonPurchase");
        return SendInternal(
          url,
          TalvirioVerb.Post,
          request,
          VerifyAmazonPurchaseRequest.Responses,
          handler,
          timeout,
          true);
      }

      private static string FormatS3LinkForCacheBusting(string url)
      {
        // Seconds since the Unix epoch, so two calls within the same second share a URL; for
        // example 100 seconds past the epoch gives "?t=100".
        int time = (int)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
        url += "?t=" + time;
        return url;
      }

      private static TalvirioCancelable SendInternal(
                                        string url,
                                        TalvirioVerb verb,
                                        ITalvirioRequest request,
                                        Dictionary<int, Type> responses,
                                        TalvirioHandler handler,
                                        float timeout,
                                        bool authenticated)
      {
        // Disable all Talvirio call through the API if the ShutOff experiment is set.
        if (UserManager.Instance.GetExperiment("TalvirioShutoff") == 1)
        {
          // The returned handle does nothing when called, and the handler is never invoked, so
          // callers get no response, timeout or failure callback.
          return new TalvirioCancelable((_) => {});
        }

        // Zero or negative means "use the configured default"; every endpoint defaults to -1,
        // which lands here.
        timeout = (timeout <= 0) ? Config.DefaultTimeout : timeout;
        var requestWrapperData = new TalvirioStandardWrapper(verb, request, responses, authenticated, timeout);
        return SendRequest(url, requestWrapperData, handler);
      }
    }

    public static TalvirioConfig Config
    {
      get
      {
        // Looked up on every access, so a missing config surfaces as an exception at the first
        // endpoint call or header build rather than at Start.
        var cfg = PlatformConstants.GetConfig<TalvirioConfig>();
        if (cfg == null)
        {
          throw new Exception("TalvirioConfig not defined in PlatformConstants!");
        }
        return cfg;
      }
    }

    public static void Start()
    {
      Log("Starting Talvirio Core");
      // The Runner needs a GameObject so that Unity calls its Update each frame and can host its
      // coroutines.
      var go = new GameObject("TalvirioRunner");
      s_requestRunner = go.AddComponent<Runner>();

      if (Application.isPlaying)
      {
        // Keeps the runner, and with it all queued and in-flight requests, alive across scene
        // loads; DontDestroyOnLoad only applies while playing.
        UnityEngine.Object.DontDestroyOnLoad(s_requestRunner);
      }

      Cache = new LocalFileCache();
    }

    public static void Log(string log)
    {
    }

    private static Dictionary<string, string> GetHeaders()
    {
      // Built fresh for each connection, so a retry picks up the session token and user that exist
      // at that moment.
      var headers = new Dictionary<string, string>
      {
        { "Content-Type", "application/json" },
        { "x-user-agent", s_userAgent },
        { "x-rocket-app-id", Config.AppId }
      };

      // The support and session headers are added only when a user or token exists, so early
      // unauthenticated calls go out without them.
      if (UserManager.Instance.User != null)
      {
        headers.Add("x-rocket-support-id", UserManager.Instance.User.UserID);
      }
      if (RocketNetwork.SessionToken != null)
      {
        headers.Add("x-rocket-session-id", RocketNetwork.SessionToken);
      }

      return headers;
    }

    public static TalvirioCancelable SendRequest(string url, ITalvirioRequestWrapper requestWrapperData, TalvirioHandler handler)
    {
      var webRequestGenerator = new WebRequestGenerator(url, requestWrapperData);
      // Authenticated requests may be parked until RocketNetwork reports authentication; others go
      // straight to the pending queue.
      if (requestWrapperData.IsAuthenticated)
      {
        return s_requestRunner.QueueAuthenticated(webRequestGenerator, handler);
      }

      return s_requestRunner.Queue(webRequestGenerator, handler);
    }

    public static int CalculateExponentialBackoff(int retries, int cap = Int32.MaxValue)
    {
      // Returns 2^(retries-1) clamped to at least 1 and at most 2^30, then capped; retries 0 and 1
      // give 1, 3 gives 4, and 6 with cap 16 gives min(32, 16) = 16.
      return Math.Min(1 << Math.Max(Math.Min(retries - 1, 30), 0), cap);
    }

    /// <summary>
    /// Prepares everything needed to build a UnityWebRequest once, then can produce a fresh
    /// connection for each attempt, including retries.
    /// </summary>
    private struct WebRequestGenerator
    {
      /// <summary>
      /// The UTF-8 JSON body; left null for GET, which puts its data in the URL instead.
      /// </summary>
      private byte[] m_bytes;

      public WebRequestGenerator(string url, ITalvirioRequestWrapper requestWrapperData)
        : this()
      {
        Url = url;
        RequestWrapperData = requestWrapperData;

        // GET requests carry their data in the query string; every other verb, DELETE included, is
        // serialized to JSON, though DELETE sends no body.
        if (requestWrapperData.Verb == TalvirioVerb.Get)
        {
          BuildGetUrl();
        }
        else
        {
          SerializeJson();
        }
      }

      /// <summary>
      /// Each read creates a new UnityWebRequest, so the caller owns and disposes it.
      /// </summary>
      public UnityWebRequest WebConnection
      {
        get
        {
          UnityWebRequest webRequest;
          switch (RequestWrapperData.Verb)
          {
            case TalvirioVerb.Get:
              webRequest = UnityWebRequest.Get(Url);
              break;
            case TalvirioVerb.Post:
              // POST is assembled by hand with a raw upload handler carrying the JSON bytes and a
              // buffer download handler, so the response body can be read afterward.
              webRequest = new UnityWebRequest(Url);
              webRequest.uploadHandler = new UploadHandlerRaw(m_bytes);
              webRequest.downloadHandler = new DownloadHandlerBuffer();
              webRequest.method = "POST";
              break;
            case TalvirioVerb.Put:
              // UnityWebRequest.Put sends m_bytes as the body with method PUT.
              webRequest = UnityWebRequest.Put(Url,m_bytes);
              break;
            case TalvirioVerb.Delete:
              webRequest = UnityWebRequest.Delete(Url);
              break;
            default:
              throw new ArgumentOutOfRangeException();
          }


          // Headers are applied after the verb-specific setup, so Content-Type is application/json
          // for every verb.
          foreach (var kvp in GetHeaders())
          {
            webRequest.SetRequestHeader(kvp.Key, kvp.Value);
          }

          return webRequest;
        }
      }

      public ITalvirioRequestWrapper RequestWrapperData { get; private set; }

      public string Url { get; private set; }

      private void SerializeJson()
      {
        // TalvirioConfig.JsonSettings controls naming and null handling of the body.
        var json = JsonConvert.SerializeObject(RequestWrapperData.Request, Formatting.None, TalvirioConfig.JsonSettings);
        Log("Json request: " + json);

        m_bytes = s_jsonEncoding.GetBytes(json);

        // Sizes above 1024 bytes are reported in kilobytes: 2048 bytes logs "2 kilobytes", while
        // exactly 1024 logs "1024 bytes".
        Log("Request payload size: " + (m_bytes.Length > 1024 ? (m_bytes.Length / 1024f) + " kilobytes" : m_bytes.Length + " bytes"));
      }

      private void BuildGetUrl()
      {
        // Every public property of the request object becomes a query parameter, via reflection,
        // so adding a property to a GET request type changes its URL.
        var args = RequestWrapperData.Request;

        var sb = new StringBuilder(Url);
        var first = true;

        // The first property is prefixed with "?" and the rest with "&"; a request with no public
        // properties leaves the URL unchanged, e.g. a property Count = 5 yields "?Count=5".
        foreach (var p in args.GetType().GetProperties())
        {
          if (first)
          {
            sb.Append("?");
            first = false;
          }
          else
          {
            sb.Append("&");
          }

          // escape parameter name
          sb.Append(WWW.EscapeURL(p.Name));
          sb.Append("=");

          var pVal = p.GetValue(args, null);
          string val;

          // stringify
          if (pVal is DateTime)
          {
            // return roundtrippable ISO8601 date, a.k.a. "o"
            var date = (DateTime)pVal;
            // An Unspecified kind has no offset, so it cannot be rendered as an unambiguous
            // instant; callers must pass UTC or Local times.
            if (date.Kind == DateTimeKind.Unspecified)
            {
              throw new Exception("DateTimeKind must be specified when sending to the server.");
            }
            val = date.ToString("o");
          }
          else
          {
            // Each property value must be non-null here, since ToString is called on it directly.
            val = pVal.ToString();
          }
          
          // escape parameter value
          sb.Append(WWW.EscapeURL(val));
        }

        // Replaces Url, so the Runner and log messages see the final URL with its query string.
        Url = sb.ToString();
        Log("GET Url: " + Url);
      }
    }

    /// <summary>
    /// Pending, InFlight and PendingRetry match membership in the Runner's collections; TimedOut,
    /// Fault, Complete and Canceled are end states held by no collection.
    /// </summary>
    private enum RequestState
    {
      Pending,
      InFlight,
      TimedOut,
      PendingRetry,
      Fault,
      Complete,
      Canceled
    }

    /// <summary>
    /// Owns every request's lifecycle; all state changes happen on Unity's main thread through
    /// Update, coroutines and the authentication event.
    /// </summary>
    private class Runner : MonoBehaviour
    {
      // no pending auth request queue should ever reach this size
      // if it does, we've nuked some older ones (FIFO since we only ever grab `First` from the queue)
      private static int MaxPendingAuthenticationRequests = 10;

      /// <summary>
      /// Pairs one generator with one handler and tracks its retry count, its state, and a timer
      /// reused for both the timeout and the retry wait.
      /// </summary>
      private class Request
      {
        private readonly WebRequestGenerator m_webConnectionGenerator;
        private TalvirioHandler m_handler;

        public Request(WebRequestGenerator webConnectionGenerator, TalvirioHandler handler)
        {
          m_webConnectionGenerator = webConnectionGenerator;
          m_handler = handler;
          Timer = 0;
          State = RequestState.Pending;
        }

        /// <summary>
        /// Seconds accumulated from Time.deltaTime; reset to zero on entering InFlight and
        /// PendingRetry.
        /// </summary>
        public float Timer { get; set; }

        public int Retries { get; set; }

        public RequestState State { get; set; }

        /// <summary>
        /// Each read builds a new connection and records it, so Timeout and cancel can abort the
        /// attempt that is currently running.
        /// </summary>
        public UnityWebRequest NewConnection { get
        {
            LastConnection = m_webConnectionGenerator.WebConnection;
            return LastConnection;
        }
        }

        public UnityWebRequest LastConnection { get; private set; }

        /// <summary>
        /// Backoff in seconds for the current retry count, e.g. Retries = 3 gives 4 seconds unless
        /// Config.RetryTimeCap is lower.
        /// </summary>
        public int RetryTime { get { return CalculateExponentialBackoff(Retries, Config.RetryTimeCap); } }

        public string Url { get { return m_webConnectionGenerator.Url; } }

        public float TimeOut { get { return m_webConnectionGenerator.RequestWrapperData.TimeOut; }}

        /// <summary>
        /// Aborts the running connection before notifying the handler, so Run resumes, sees the
        /// state is no longer InFlight, and stops without a second callback.
        /// </summary>
        public void Timeout()
        {
          Log(m_webConnectionGenerator.Url + " exceeded timeout of " + m_webConnectionGenerator.RequestWrapperData.TimeOut);
          if (LastConnection != null)
          {
            LastConnection.Abort();
          }
          m_handler.Timeout();
        }

        /// <summary>
        /// Reached only after a 5xx response once Retries has hit Config.MaxRetriesPerRequest; the
        /// handler gets that last connection.
        /// </summary>
        public void ExceedeRetries()
        {
          Log(m_webConnectionGenerator.Url + " exceeded max retries count of " + Config.MaxRetriesPerRequest);
          m_handler.ExceedRetries(LastConnection);
        }

        public void OnResponse()
        {
          Log(m_webConnectionGenerator.Url + " responded with " + LastConnection.responseCode);
          m_handler.OnResponse(m_webConnectionGenerator.RequestWrapperData, LastConnection);
        }
      }

      /// <summary>
      /// m_pending feeds PumpQueue in order; m_pendingAuthentication holds authenticated requests
      /// until the authentication event.
      /// </summary>
      private LinkedList<Request> m_pending;
      private LinkedList<Request> m_pendingAuthentication;
      /// <summary>
      /// Hash sets suffice for the in-flight and retry groups because they are scanned in full each
      /// frame and order does not matter.
      /// </summary>
      private HashSet<Request> m_inFlight;
      private HashSet<Request> m_awaitingRetry;

      /// <summary>
      /// Created in Awake, which Unity runs during AddComponent, so the collections exist before
      /// Start can return and before any request can be queued.
      /// </summary>
      private void Awake()
      {
        m_pending = new LinkedList<Request>();
        m_pendingAuthentication = new LinkedList<Request>();
        m_inFlight = new HashSet<Request>();
        m_awaitingRetry = new HashSet<Request>();
      }

      /// <summary>
      /// Subscribing in OnEnable and unsubscribing in OnDisable keeps the static event from calling
      /// a disabled runner.
      /// </summary>
      private void OnEnable()
      {
        RocketNetwork.OnAuthenticated += FlushPendingAuthenticatedRequests;
      }

      private void Start()
      {
        Log("TalvirioRunner started");
      }

      /// <summary>
      /// Timeouts and retry timers are updated before pumping, so a request whose wait ends this
      /// frame can start in the same frame.
      /// </summary>
      private void Update()
      {
        CheckForTimeouts();
        CheckForRetries();
        PumpQueue();
      }

      private void OnDisable()
      {
        RocketNetwork.OnAuthenticated -= FlushPendingAuthenticatedRequests;
      }


      /// <summary>
      /// Moves every waiting request, in arrival order, to the end of the normal queue; their state
      /// stays Pending, so PumpQueue starts them.
      /// </summary>
      private void FlushPendingAuthenticatedRequests()
      {
        if (m_pendingAuthentication.Count == 0)
        {
          return;
        }

        Log("Flushing " + m_pendingAuthentication.Count + " pending authenticated requests");
        foreach (var request in m_pendingAuthentication)
        {
          m_pending.AddLast(request);
        }
        // A new list is assigned instead of clearing, because the loop above still enumerates the
        // old one.
        m_pendingAuthentication = new LinkedList<Request>();
      }

      /// <summary>
      /// The returned handle closes over the Request, so callers can cancel it in any state.
      /// </summary>
      public TalvirioCancelable Queue(WebRequestGenerator generator, TalvirioHandler handler)
      {
        Log("Queueing request to " + generator.Url);

        var request = new Request(generator, handler);
        m_pending.AddLast(request);
        return MakeCancelable(request);
      }

      /// <summary>
      /// If not yet authenticated, the request waits in m_pendingAuthentication until
      /// FlushPendingAuthenticatedRequests runs.
      /// </summary>
      public TalvirioCancelable QueueAuthenticated(WebRequestGenerator generator, TalvirioHandler handler)
      {
        if (RocketNetwork.AuthenticationState == RocketNetwork.State.Authenticated)
        {
          return Queue(generator, handler);
        }

        var request = new Request(generator, handler);
        AddPendingAuthenticationRequest(request);
        return MakeCancelable(request);
      }

      private void AddPendingAuthenticationRequest(Request request)
      {
        // At the limit of 10, the oldest waiting request is canceled through its own handle, which
        // removes it from this list before the new one is added.
        if (m_pendingAuthentication.Count >= MaxPendingAuthenticationRequests)
        {
          // this shouldn't really ever happen, but lets cancel to limit memory usage and reduce weirdness
          TalvirioCancelable cancel = MakeCancelable(m_pendingAuthentication.First.Value);
          cancel("too many requests pending authentication!");
        }

        m_pendingAuthentication.AddLast(request);
      }

      /// <summary>
      /// Calling the handle twice has no further effect; its handler is not notified of the cancel.
      /// </summary>
      private TalvirioCancelable MakeCancelable(Request request)
      {
        return (s) =>
        {
          // already canceled
          if (request.State == RequestState.Canceled)
          {
            return;
          }

          // remove the request from the proper collection
          switch (request.State)
          {
            case RequestState.Pending:
              // may be in either due to fake cancel handles used while waiting for authentication
              m_pending.Remove(request);
              m_pendingAuthentication.Remove(request);
              break;
            case RequestState.PendingRetry:
              m_awaitingRetry.Remove(request);
              break;
            // Marking the state Canceled before Run resumes makes the aborted coroutine exit
            // without reaching the handler.
            case RequestState.InFlight:
              m_inFlight.Remove(request);
              // If a web connection is in flight, kill it
              if (request.LastConnection != null)
              {
                request.LastConnection.Abort();
              }
              break;
          }

          // Requests already in an end state (Complete, Fault, TimedOut) match no case above and
          // are only relabeled Canceled.
          request.State = RequestState.Canceled;

          Log("Call to " + request.Url + " canceled by client. Reason: " + (!String.IsNullOrEmpty(s) ? s : "unspecified"));
        };
      }

      private void CheckForTimeouts()
      {
        // Iterates a copy because timed-out requests are removed from m_inFlight during the loop.
        foreach (var request in new List<Request>(m_inFlight))
        {
          request.Timer += Time.deltaTime;
          // Timer starts at zero when the request is pumped, so this measures time since sending;
          // e.g. with TimeOut 10 it fires on the first frame past 10 seconds.
          if (request.Timer > request.TimeOut)
          {
            m_inFlight.Remove(request);
            request.State = RequestState.TimedOut;
            request.Timeout();
          }
        }
      }

      private void CheckForRetries()
      {
        foreach (var request in new List<Request>(m_awaitingRetry))
        {
          request.Timer += Time.deltaTime;
          // RetryTime is read after Retries was raised in Run, so after the second failure the
          // request waits just over 2 seconds.
          if (request.Timer > request.RetryTime)
          {
            m_awaitingRetry.Remove(request);
            request.State = RequestState.Pending;
            // Retries go to the front, ahead of new requests, and are marked Pending again so
            // PumpQueue accepts them.
            m_pending.AddFirst(request);
          }
        }
      }

      /// <summary>
      /// At most Config.MaxRequestsPerFrame requests start per frame; the rest wait for later
      /// frames.
      /// </summary>
      private void PumpQueue()
      {
        var pumped = 0;

        while (m_pending.First != null && pumped < Config.MaxRequestsPerFrame)
        {
          var request = m_pending.First.Value;
          m_pending.RemoveFirst();

          // Entries whose state is not Pending are dropped here rather than started.
          if (request.State != RequestState.Pending)
          {
            continue;
          }

          m_inFlight.Add(request);
          request.State = RequestState.InFlight;
          // Resetting the timer here makes CheckForTimeouts measure this attempt only, not time
          // spent waiting in queues.
          request.Timer = 0;
          StartCoroutine(Run(request));
          pumped++;
        }
      }

      private System.Collections.IEnumerator Run(Request request)
      {
        // The using block disposes the connection when the coroutine ends, including early exits
        // after timeout or cancel.
        using (var connection = request.NewConnection)
        {
          Log("Sending request to " + connection.url + " method: " + connection.method);

          yield return connection.Send();

          // request could have timed out 
          m_inFlight.Remove(request);
          // Timeout and cancel both change the state away from InFlight while the send is in
          // progress, so this exit covers either case.
          if (request.State != RequestState.InFlight)
          {
            yield break;
          }

          var code = connection.responseCode;
          var isError = connection.isError;

          // A transport error raises the retry count and parks the request for RetryTime seconds;
          // this branch does not compare against MaxRetriesPerRequest.
          if (isError)
          {
            request.Retries++;
            Log(connection.url + " error: " + connection.error + " code: " + code + ", queuing for retry in " + request.RetryTime);
            request.State = RequestState.PendingRetry;
            request.Timer = 0;
            m_awaitingRetry.Add(request);
          }
          else if (code >= 500 && code < 600)
          {
            // A 5xx retries while Retries is below the maximum; with a maximum of 3, the fourth
            // consecutive 5xx reaches ExceedeRetries.
            if (request.Retries < Config.MaxRetriesPerRequest)
            {
              request.Retries++;
              Log(connection.url + " returned a 500, queuing for retry in " + request.RetryTime);
              request.State = RequestState.PendingRetry;
              request.Timer = 0;
              m_awaitingRetry.Add(request);
            }
            else
            {
              request.State = RequestState.Fault;
              request.ExceedeRetries();
            }
          }
          else
          {
            // Every other response, including 4xx, counts as complete and goes to the handler,
            // which decides how to treat the status code.
            request.State = RequestState.Complete;
            request.OnResponse();
          }
        }
      }
    }
  }
}
