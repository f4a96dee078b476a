using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Collections;
using System.Security.Cryptography;

using UnityEngine;
using UnityEngine.Networking;

using Holoville.HOTween;
using MiniJSON;

using Engine;
using Engine.Config;
using GZip = global::ICSharpCode.SharpZipLib.GZip;

public class Util
{
    public const int Thousand = 1000;

    public static System.Globalization.NumberFormatInfo NFI = new System.Globalization.NumberFormatInfo
    {
        NumberGroupSeparator = ",",
        NumberDecimalDigits = 0,
    };

    public static Dictionary<string, Texture2D> RemoteLobbyCardMap = new Dictionary<string, Texture2D>();

    public static Color GetColor(int r, int g, int b, int a = 255)
    {
        return new Color(r / 255.0f, g / 255.0f, b / 255.0f, a / 255.0f);
    }

    // http://www.dotnetperls.com/levenshtein
    public static int CalcLevenshteinDistance(string a, string b)
    {
        if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b))
        {
            return 0;
        }

        int lengthA = a.Length;
        int lengthB = b.Length;
        var distances = new int[lengthA + 1, lengthB + 1];
        for (int i = 0; i <= lengthA; distances[i, 0] = i++)
        { };
        for (int j = 0; j <= lengthB; distances[0, j] = j++)
        { };

        for (int i = 1; i <= lengthA; i++)
        {
            for (int j = 1; j <= lengthB; j++)
            {
                int cost = b[j - 1] == a[i - 1] ? 0 : 1;
                distances[i, j] = Math.Min(
                    Math.Min(distances[i - 1, j] + 1, distances[i, j - 1] + 1),
                    distances[i - 1, j - 1] + cost);
            }
        }
        return distances[lengthA, lengthB];
    }

    public static void LogHandler(string msg, global::Engine.Logger.LogLevel logLevel = global::Engine.Logger.LogLevel.Debug)
    {
        switch (logLevel) {
            case Engine.Logger.LogLevel.Debug:
                UnityEngine.Debug.Log(msg);
                break;

            case Engine.Logger.LogLevel.Warning:
                UnityEngine.Debug.LogWarning(msg);
                break;

            case Engine.Logger.LogLevel.Error:
                UnityEngine.Debug.LogError(msg);
                break;

            default:
                UnityEngine.Debug.LogError("No matching LogLevel: " + logLevel);
                break;
        }
    }

    public enum DecimalFormat
    {
        NoDecimals,
        OptionalDecimals,
        NoDecimalsOverMillion,
        ShowDecimals,
    }

    public static string CreditFormat(double value, bool roundToThousands = false, bool roundToMillions = false)
    {
        return CreditFormat(value, roundToThousands, roundToMillions, DecimalFormat.OptionalDecimals);
    }

    public static string CreditFormat(double value, bool roundToThousands, bool roundToMillions, DecimalFormat decimals)
    {
        string bucket = string.Empty;
        if (roundToMillions && value >= 1000000)
        {
            bucket = "M";
            value /= 1000000;
        }
        else if (roundToThousands && value >= 1000)
        {
            bucket = "K";
            value /= 1000;
        }

        bool showDecimals = true;
        switch (decimals)
        {
            case DecimalFormat.NoDecimals:
                showDecimals = false;
                break;
            case DecimalFormat.NoDecimalsOverMillion:
                if (value > 1000000)
                {
                    showDecimals = false;
                }
                break;
            case DecimalFormat.OptionalDecimals:
                if (Math.Abs(value % 1) < 0.01)
                {
                    showDecimals = false;
                }
                break;
            default:
                break;
        }

        return string.Format(showDecimals ? "{0:#,###0.00}{1}" : "{0:#,###0}{1}", value, bucket);
    }

    public static double ParseCreditFormat(string value)
    {
        // remove commas
        while (value.Contains(","))
        {
            int commaIndex = value.IndexOf(",");
            value = value.Remove(commaIndex, 1);
        }

        double returnValue = 0;
        returnValue = Double.Parse(value);
        return returnValue;
    }

    public static GameObject InstantiateOnParent(GameObject original, Transform parentTransform)
    {
        GameObject gameObject = UnityEngine.Object.Instantiate(original) as GameObject;
        Vector3 position = gameObject.transform.localPosition;
        gameObject.transform.parent = parentTransform;
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        gameObject.transform.localPosition = position;
        return gameObject;
    }

    public static DateTime? ToPST(DateTime? utc)
    {
        if (utc.HasValue)
        {
            return ToPST(utc.Value);
        }
        return null;
    }

    public static DateTime ToPST(DateTime utc)
    {
        DateTime realUtc = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
        try
        {
            return TimeZoneInfo.ConvertTimeFromUtc(realUtc, TimeZoneInfo.FindSystemTimeZoneById("America/Los_Angeles"));
        }
        catch (TimeZoneNotFoundException)
        {
            // on android, this time zone isn't found, but we just want to convert to PST manually 
            return realUtc - TimeSpan.FromHours(7);
        }
    }

    public static DateTime ToLocal(DateTime utc)
    {
        DateTime specified = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
        DateTime local = specified.ToLocalTime();
        return DateTime.SpecifyKind(local, DateTimeKind.Local);
    }

    public static int DaysSinceDate(DateTime lastDateTime, bool isUTC = false)
    {
        DateTime current = isUTC ? DateTime.UtcNow: DateTime.Now;

        // Normalize date times
        DateTime zero = new DateTime(1900, 1, 1);
        int totalDays = (int)(current - zero).TotalDays;
        int lastDays = (int)(lastDateTime - zero).TotalDays;

        return totalDays - lastDays;
    }

    public static DateTime ConvertToLocal(DateTime utc)
    {
        DateTime adjusted = DateTime.SpecifyKind(utc, DateTimeKind.Utc);
        return adjusted.ToLocalTime();
    }

    public static DateTime ConvertToUTC(DateTime local)
    {
        DateTime adjusted = DateTime.SpecifyKind(local, DateTimeKind.Local);
        return adjusted.ToUniversalTime();
    }

    public static DateTime GetNextWeekday(DateTime start, DayOfWeek day)
    {
        // The (... + 7) % 7 ensures we end up with a value in the range [0, 6]
        int daysToAdd = ((int)day - (int)start.DayOfWeek + 7) % 7;
        return start.AddDays(daysToAdd);
    }

    public static DateTime EnsureGoodTiming(DateTime time)
    {
        DateTime localTime = ConvertToLocal(time);
        if (localTime.TimeOfDay.Hours < 8)
        {
            time += TimeSpan.FromHours(8 - localTime.TimeOfDay.Hours);
        }
        else if (localTime.TimeOfDay.Hours > 22)
        {
            time += TimeSpan.FromHours(8 + (localTime.TimeOfDay.Hours - 22));
        }

        return time;
    }

    public static DateTime EnsureGoodTimingLocal(DateTime local)
    {
        DateTime utc = ConvertToUTC(local);
        if (local.TimeOfDay.Hours < 8)
        {
            utc += TimeSpan.FromHours(8 - local.TimeOfDay.Hours);
        }
        else if (local.TimeOfDay.Hours > 22)
        {
            utc += TimeSpan.FromHours(8 + (local.TimeOfDay.Hours - 22));
        }
        return utc;
    }

    public static string EscapeUnicodeChars(string unescaped)
    {
        var sb = new StringBuilder();
        char[] charArray = unescaped.ToCharArray();
        foreach (char c in charArray)
        {
            // skip normal characters
            Int32 codepoint = Convert.ToInt32(c);
            if ((codepoint >= 32) && (codepoint <= 126))
            {
                sb.Append(c);
                continue;
            }

            sb.Append("\\u");
            sb.Append(codepoint.ToString("x4"));
        }

        return sb.ToString();
    }

    public static Platform GetPromoPlatform()
    {
        return Platform.Amazon;
    }

    public static bool HasApplovin()
    {
        return PlatformConstants.GetConfig<ApplovinConfig>() != null;
    }

    public static bool HasChartboost()
    {
        return PlatformConstants.GetConfig<ChartboostConfig>() != null;
    }

    public static bool HasAmazonAds()
    {
        return PlatformConstants.GetConfig<AmazonAdsConfig>() != null;
    }

    public static string SetAdjustParams(string url, string campaign=null, string adgroup = null, string creative = null)
    {
        if (campaign != null)
            url = url.Replace("[CAMPAIGN]", campaign);

        if (adgroup != null)
            url = url.Replace("[ADGROUP]", adgroup);

        if (creative != null)
            url = url.Replace("[CREATIVE]", creative);

        return url;
    }

    public static string GetPlatformString()
    {
#if UNITY_EDITOR
        return "Testing";
#elif UNITY_IOS
        return "iOS";
#elif UNITY_ANDROID
        return "Android";
#elif UNITY_WEBPLAYER
        return "Web Player";
#elif UNITY_METRO
        return "Windows8";
#else
        return "Desktop";
#endif
    }

    public static string GetResourceDisplayString(Resource r)
    {
        // this is informal, e.g. match the logo isn't really a resource
        string displayName = r.Name;
        switch (r.Name)
        {
            case "Exp":
                displayName = "Experience";
                break;
            case "VIPPoints":
                displayName = "VIP Points";
                break;
            case "PurchaseSweetenerToken":
                displayName = "Mystery Spins";
                break;
            default:
                break;
        }

        return string.Format("{0:N0} {1}", r.Count, displayName);
    }

    public static void LoadSlotLevel(string slotName)
    {
        StatsManager.Instance.GameLocation = slotName;

        var bundles = ConfigManager.Instance.Bundles;
        var bundle = bundles.Find(b => b.Name == slotName);
        if (bundle != null)
        {
            SlotsAudioManager.Instance.ChangeMixerSnapshot("Machine loading", 1f);
            PersistedLogicManager.Instance.PlayMachineLoadingMusic(slotName);

            switch (bundle.ViewType)
            {
                case ViewType.SlotMachine:
                case ViewType.TournamentBoard:
                    Application.LoadLevel("Slot");
                    break;

                case ViewType.SimpleSlot:
                    Application.LoadLevel("SimpleSlot");
                    break;
            }
        }
    }

    public static bool HasLifestreetAds()
    {
        return PlatformConstants.GetConfig<LifestreetConfig>() != null;
    }

    public static bool HasAdMobAds()
    {
        return PlatformConstants.GetConfig<AdMobConfig>() != null;
    }

    static readonly RemoteAssetManager AssetManager = new RemoteAssetManager();
    public static Dictionary<string, RemoteTexture> CachedImages = new Dictionary<string, RemoteTexture>();
    
    /// <summary>
    /// Returns true if we are currently reachable via local area network (Wi-Fi or reserved port). Cellular connections do not count as LAN.
    /// </summary>
    public static bool NetworkReachableViaLocalAreaNetwork()
    {
        return Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    // download and parse the new config (bundles only). Then compare the old one with the new one
    public static IEnumerator TryDownloadBundle()
    {
        // try to find remotely
        int timestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        UnityWebRequest bundlewww = UnityWebRequest.Get(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/Bundles.bytes?t=" + timestamp);
        yield return bundlewww.Send();

        if (!bundlewww.IsSuccessfulRequest())
        {
            Debug.Log("Could not load bundle file from net: " + bundlewww.error);
            yield break;
        }

        BundleConfig bundleConfig;
        try
        {
            Stream configStream = new MemoryStream(bundlewww.downloadHandler.data);
            bundleConfig = new BundleConfig(configStream);

            Debug.Log ("Bundle file loaded from Net");

        }
        catch (Exception e)
        {
            Debug.LogError("Exception while retrieving bundle file from net:\n" + e.ToString());
            yield break;
        }

        int lastBundleConfigVersion = UserManager.Instance.User.LastBundleConfig == null ? 0 : UserManager.Instance.User.LastBundleConfig.ConfigVersion;
        int webVersion = bundleConfig.ConfigVersion;
        if (lastBundleConfigVersion >= webVersion)
        {
            yield break;
        }

        // we have a new bundleconfig. Set up experiments and promote it
        SetBundleExperiments(bundleConfig);
        PromoteBundleToCurrent(bundleConfig, bundlewww.downloadHandler.data);
    }

    public static IEnumerator TryDownloadLobbyCards(RemoteAssetManager assetManager, tk2dSpriteCollectionData localLobbyCardSprites)
    {
        if (localLobbyCardSprites == null)
        {
            Debug.Log("No Local Lobby Card Sprites defined in lobby so no way to check if any should be remotely downloaded");
            yield break;
        }

        var bundles = ConfigManager.Instance.Bundles;

        // popular a map of machines machines that are going to be in the lobby - these are the only ones that require download
        HashSet<string> machineLayoutMap = new HashSet<string>();
        var layoutConfig = ConfigManager.Instance.LobbyLayout;
        for (int i = 0; i < layoutConfig.Count; i++)
        {
            machineLayoutMap.Add(layoutConfig[i].Name);
        }

        // only try to remotely download the lobby card 
        var remoteCards = new List<BundleDescription>();
        foreach (var bundle in bundles)
        {
            // if this bundle isn't on our list of lobby machines, then skip it
            if (!machineLayoutMap.Contains(bundle.Name))
            {
                continue;
            }

            // only lookup remote cards for bundles that don't exist
            if (localLobbyCardSprites.GetSpriteIdByName(bundle.Name, -1) == -1)
            {
                CardSize machineLobbySize = GetMachineCardSizeForBundle(bundle.Name);
                CardSize currentResolutionCorrectedSize = GetMachineCardSizeForBundle(bundle.Name);
                bool shouldDownloadDueToStale = machineLobbySize != currentResolutionCorrectedSize;

                // if it hasn't been downloaded, or if it has and has changed sizes, then we want to kick off a download for it
                if (shouldDownloadDueToStale || !RemoteLobbyCardMap.ContainsKey(bundle.Name))
                {
                    remoteCards.Add(bundle);
                    Debug.Log("Need to send HTTP request for remote lobby card: " + bundle.Name);
                }
            }
        }

        // if none are found, quit early
        if (remoteCards.Count == 0)
        {
            yield break;
        }

        // ok at this point we expect to load remote cards for those that are in the map (and if they're remote assets)
        var bundleNameToCardMap = new Dictionary<string, RemoteTexture>();
        var collection = new RemoteDownloadCollection();
        foreach (var bundle in remoteCards)
        {
            // kick off a request for every lobby card
            CardSize theSizeWeNeed = GetMachineCardSizeForBundle(bundle.Name);
            string url = RemoteAssetManager.GetLobbyCardUrl(bundle, theSizeWeNeed);
            RemoteTexture lobbyCard = assetManager.Load<RemoteTexture>(url, bundle.Version, 10);
            bundleNameToCardMap.Add(bundle.Name, lobbyCard);
            collection.Add(lobbyCard);

            // load a thumbnail
            string urlThumb = RemoteAssetManager.GetLobbyCardUrlProgressive(bundle, theSizeWeNeed);
            RemoteTexture lobbyCardThumb = assetManager.Load<RemoteTexture>(urlThumb, bundle.Version, 10);
            bundleNameToCardMap.Add(bundle.Name + "Progressive", lobbyCardThumb);
            collection.Add(lobbyCardThumb);

            // load promorank variants
            string urlPromo = RemoteAssetManager.GetLobbyCardUrlPromo(bundle, theSizeWeNeed);
            RemoteTexture lobbyCardPromoVariant = assetManager.Load<RemoteTexture>(urlPromo, bundle.Version, 10);
            bundleNameToCardMap.Add(bundle.Name + "Promo", lobbyCardPromoVariant);
            collection.Add(lobbyCardPromoVariant);
        }

        while (collection.IsDownloading)
        {
            yield return null;
        }

        if (collection.DidComplete())
        {
            try
            {
                // add them to a map so they can be loaded whenever the lobby is spun up
                foreach (var pair in bundleNameToCardMap)
                {
                    if (pair.Value == null)
                    {
                        continue;
                    }

                    if (pair.Value.Texture == null)
                    {
                        continue;
                    }

                    RemoteLobbyCardMap[pair.Key] = pair.Value.Texture;
                    File.WriteAllBytes(Path.Combine(Application.persistentDataPath, pair.Key + ".png"), pair.Value.WWW.downloadHandler.data);
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Failed to save remote lobby cards to disk: " + e.Message);
                yield break;
            }

            // drop the remote lobby card map to be read by lobby on next load
            ConfigManager.Instance.UpdateRemoteLobbyCards();
        }
    }

    static CardSize GetMachineCardSizeForBundle(string machineName)
    {
        if (string.IsNullOrEmpty(machineName))
        {
            return CardSize.Medium;
        }

        var layout = ConfigManager.Instance.LobbyLayout;
        var machineLayout = layout.FirstOrDefault(m => m.Name.Contains(machineName));
        return machineLayout != null ? machineLayout.Size : CardSize.Medium;
    }

    public static void CopyStream(Stream fromStream, Stream toStream)
    {
        byte[] bytesInStream = new byte[4096];
        int bytesRead;
        do
        {
            bytesRead = fromStream.Read(bytesInStream, 0, 4096);
            if (bytesRead > 0)
                toStream.Write(bytesInStream, 0, bytesRead);
        } while (bytesRead > 0);
    }

    public static string RemoveBOMFromData(byte[] bytes)
    {
        string output = string.Empty;
        if (bytes.Length >= 3 && bytes[0] == 0xef && bytes[1] == 0xbb && bytes[2] == 0xbf)
        {
            output = System.Text.UTF8Encoding.UTF8.GetString(bytes, 3, bytes.Length - 3);
        }
        else
        {
            output = System.Text.UTF8Encoding.UTF8.GetString(bytes);
        }

        return output;
    }

    public static Dictionary<string, object> LoadDeserializedConfigObjectFromWeb(UnityWebRequest remoteFile, string saveToDiskAs = "")
    {
        if (!remoteFile.IsSuccessfulRequest())
        {
            return null;
        }

        try
        {
            // parse it
            string config =  RemoveBOMFromData(remoteFile.downloadHandler.data);

            Dictionary<string, object> jsonObject = Json.Deserialize(config) as Dictionary<string, object>;

            if (saveToDiskAs != string.Empty)
            {
                File.WriteAllBytes(Application.persistentDataPath + "/" + saveToDiskAs, remoteFile.downloadHandler.data);
            }

            return jsonObject;
        }
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return null;
        }
    }

    public static Dictionary<string, object> LoadCompressedConfigObjectFromWeb(UnityWebRequest remoteFile, string saveToDiskAs = "")
    {
        if (!remoteFile.IsSuccessfulRequest())
        {
            return null;
        }

        try 
        {
            // parse out gz file
            using(var ms = new MemoryStream(remoteFile.downloadHandler.data))
            using(var gzip = new GZip.GZipInputStream(ms))
            using(var outbuffer = new MemoryStream())
            {
                CopyStream(gzip, outbuffer);
                string config = RemoveBOMFromData(outbuffer.ToArray());
                Dictionary<string, object> jsonObject = Json.Deserialize(config) as Dictionary<string, object>;

                if (saveToDiskAs != string.Empty )
                {
                    File.WriteAllBytes(Application.persistentDataPath + "/" + saveToDiskAs, outbuffer.ToArray());
                }

                return jsonObject;
            }
            
        } 
        catch (Exception e)
        {
            Debug.LogError(e.Message);
            return null;
        }
    }

    public static Dictionary<string, object> LoadDeserializedConfigObjectFromApp(string configName)
    {
        TextAsset rawConfigJson = Resources.Load(configName) as TextAsset;
        if (rawConfigJson != null)
        {
            try {
                Dictionary<string,object> jsonObject = Json.Deserialize(rawConfigJson.text) as Dictionary<string, object>;
                return jsonObject;
            } catch (Exception) {
                Debug.LogWarning("Exception deserializing: " + configName);
            }
        }

        Debug.LogWarning("Could not load app config: " + configName);
        return null;
    }

    public static Dictionary<string, object> LoadDeserializedConfigObjectFromDisk(string configName)
    {
        if (!File.Exists(Application.persistentDataPath + "/" + configName))
        {
            return null;
        }

        try
        {
            string contents = File.ReadAllText(Application.persistentDataPath + "/" + configName);

            Dictionary<string, object> jsonObject = Json.Deserialize(contents) as Dictionary<string, object>;
            return jsonObject;
        }
        catch (Exception)
        {
            return null;
        }
    }

    public static bool IsNewerVersionThan(Dictionary<string, object> left, Dictionary<string, object> right)
    {
        int leftVersion = GetVersionFromObject(left);
        int rightVersion = GetVersionFromObject(right);

        return leftVersion > rightVersion;
    }

    public static int GetVersionFromObject(Dictionary<string, object> configObject)
    {
        if (configObject != null && configObject.ContainsKey("FileVersion"))
        {
            return Convert.ToInt32(configObject["FileVersion"]);
        }

        return -1;
    }

    public static string GetMasterEconomyExperiment(Dictionary<string, object> configObject)
    {
        if (configObject != null && configObject.ContainsKey("MasterEconomyExperiment"))
        {
            return configObject["MasterEconomyExperiment"] as string;
        }

        return null;
    }

    public static List<double> GetStartingCreditsVariant(Dictionary<string, object> configObject)
    {
        if (configObject != null && configObject.ContainsKey("StartingCreditVariants"))
        {
            var variance = configObject["StartingCreditVariants"] as List<object>;
            var list = new List<double>();

            foreach (var variant in variance)
            {
                list.Add(Convert.ToDouble(variant));
            }

            return list;
        }

        return null;
    }

    public static int GetIntFromObjectByString(Dictionary<string, object> configObject, string param)
    {
        if(configObject != null && configObject.ContainsKey(param))
        {
            return Convert.ToInt32(configObject[param]);
        }
        
        return -1;
    }

    public static void SetBundleExperiments(BundleConfig config)
    {
        if (UserManager.Instance.HasExperiment("BigHit_Lobby"))
        {
            int vipLoungeConfigVariant = UserManager.Instance.GetExperiment("BigHit_Lobby");
            config.VIPLoungeConfigsVariants.SetVariant(vipLoungeConfigVariant);
        }

        if (UserManager.Instance.HasExperiment("AdThrottles"))
        {
            config.AdThrottleVariants.SetVariant(UserManager.Instance.GetExperiment("AdThrottles"));
        }

        if (UserManager.Instance.HasExperiment("WatchToEarnBalance"))
        {
            config.WatchToEarnConfigVariants.SetVariant(UserManager.Instance.GetExperiment("WatchToEarnBalance"));
        }
    }

    static void PromoteBundleToCurrent(BundleConfig bundleConfig, byte[] bytes)
    {
        if (bundleConfig == null)
        {
            return;
        }

        UserManager.Instance.User.LastBundleConfig = bundleConfig;
        SetBundleExperiments(UserManager.Instance.User.LastBundleConfig);

        File.WriteAllBytes(Application.persistentDataPath + "/" + PreLobbyLogic.DISK_BUNDLE_BYTES_NAME, bytes);

        PreLobbyLogic.CONFIG_LOADED_FROM = "Web";
        BundleTracker btracker = GameObject.Find("BundleTracker").GetComponent<BundleTracker>();
        btracker.updateText();
    }

    public static void ConsumeUnlockToken(string machineName)
    {
        UserManager.Instance.User.SetResource("MachineUnlock_" + machineName, 1);
        UserManager.Instance.User.MachinesPendingUnlock.RemoveAll(name => name == machineName);
        UserManager.Instance.User.UpdateResource(new Resource { Name = "MachineUnlockToken", Count = -1d });
    }

    public static Action CreateMachinePurchaseHandler(BundleDescription bundle, Action onCompleteAction)
    {
        string machineName = bundle.Name;

        // track it in the resource
        UserManager.Instance.User.MachinesPendingUnlock.Add(machineName);

        // this is the method we'll fire on success
        return () => {

            // abort if they don't have  a token to consume
            if ((int)UserManager.Instance.User.GetResource("MachineUnlockToken").Count == 0)
            {
                return;
            }

            // abort if the machine is already unlocked
            string unlockId = "MachineUnlock_" + machineName;
            if ((int)UserManager.Instance.User.GetResource(unlockId).Count != 0)
            {
                return;
            }

            ConsumeUnlockToken(machineName);

            if (onCompleteAction != null)
            {
                onCompleteAction();
            }

            return;
        };
    }

    public static bool WasMachinePurchased(string machineName)
    {
        return UserManager.Instance.User.GetResource("MachineUnlock_" + machineName).Count > 0;
    }

    public static Sequence MakeShake(Transform transform, float duration, float amplitude, float period)
    {
        Sequence movesquence = new Sequence();
        int moveCount = (int)((duration - period) / period);
        Vector3 currentPosition = transform.localPosition;
        for (int iMove = 0; iMove < moveCount; ++iMove)
        {
            Vector3 movePos = UnityEngine.Random.insideUnitSphere;
            movePos.z = 0;
            movePos.x *= amplitude;
            movePos.y *= amplitude;
            movesquence.Append(HOTween.To(transform, period, new TweenParms().Prop("localPosition", currentPosition + movePos)));
        }
        movesquence.Append(HOTween.To(transform, period, new TweenParms().Prop("localPosition", currentPosition)));
        return movesquence;
    }

    public static List<Bet> GetBets(int level, SlotConfig slotConfig)
    {
        return GetBets(level, slotConfig.Name, slotConfig);
    }

    public static List<Bet> GetBets(int level, string machineName, SlotConfig slotConfig = null)
    {
        List<Bet> bets = (slotConfig != null) ? ConfigManager.Instance.GetBetsForLevel(level, slotConfig.Name) : null;

        // bets were overridden for the config, so use them
        if (bets != null && bets.Count > 0)
        {
            return bets;
        }

        // bets are defined at the machine level. Check if there is an override
        if (ConfigManager.Instance.MachineBets != null)
        {
            MachineBet config = ConfigManager.Instance.MachineBets.FirstOrDefault(m => m.Names.Contains(machineName));
            if (config != null && config.Bets != null && config.Bets.Count > 0)
            {
                return config.Bets;
            }
        }

        // no overrides, so take the default bets
        return ConfigManager.Instance.GetBetsForLevel(level, null);
    }

    public static List<LobbyCard> FindAllLobbyCards()
    {
         LobbyPage[] pages = UnityEngine.Object.FindObjectsOfType<LobbyPage>();
         return pages.SelectMany (page => page.gameObject.GetComponentsInChildren<LobbyCard>(true)).ToList();
    }

    public static string EscapeURL(string url)
    {
        // WWW Escape url doesn't encode spaces correctly, so that's why we first get all %20 (spaces) and replace it with the + sign.
        string newUrl = WWW.EscapeURL(url);
        newUrl = newUrl.Replace("+", "%20");
        return newUrl;
    }

    public static int CalculateVIPTierByPoints(double points)
    {
        var config = PlatformConstants.GetConfig<VIPConfig>();
        if (config == null)
        {
            return 0;
        }

        var tiers = config.Tiers;
        for (int i = 1; i < tiers.Length; ++i)
        {
            if (points < tiers[i].PointRequirement)
                return i - 1;
        }
        return tiers.Length - 1;
    }

    static readonly Regex SanitizeRegex = new Regex("[^a-zA-Z0-9]");

    public static byte[] HashString(string input)
    {
        var hasher = new System.Security.Cryptography.SHA1CryptoServiceProvider();
        return hasher.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
    }

    // Calculates the modulus of a byte array.
    // This avoids having to construct a massive number in memory just to perform this.
    // Based on: http://www.codeproject.com/Questions/551901/m-and-postfix-operator-Csharp-gmp
    public static uint ModBytes(byte[] bytes, uint modulus)
    {
        int remainder = bytes.Length / 4; // when bytes is less than 4 this won't loop, meaning q and r will both be 0.
        ulong prefix = 0;
        for (int i = 0; i < remainder; i++)
        {
            ulong temp = prefix << 32 | BitConverter.ToUInt32(bytes, i*4);
            prefix = (temp % modulus);
        }

        return (uint)prefix;
    }

    public static DateTime FromUnixTimestamp(double timestamp, DateTimeKind kind = DateTimeKind.Utc)
    {   
        DateTime result = DateTime.SpecifyKind(new DateTime(1970, 1, 1) + TimeSpan.FromSeconds(timestamp), DateTimeKind.Utc);
        return kind == DateTimeKind.Local ? Util.ToLocal(result) : result;
    }

    public static string Sanitize(string str)
    {
        return SanitizeRegex.Replace(str, string.Empty);
    }

    public static Bounds CalculateBounds(Component component)
    {
        return CalculateBounds(component.gameObject);
    }

    public static Bounds CalculateBounds(GameObject go)
    {
        MeshRenderer[] meshRend = go.GetComponentsInChildren<MeshRenderer>();
        if (meshRend.Length > 0)
        {
            Bounds retBounds = meshRend[0].bounds;
            for (int i = 1; i < meshRend.Length; ++i)
            {
                retBounds.Encapsulate(meshRend[i].bounds);
            }
            return retBounds;
        }
        return new Bounds();
    }

    public static void OpenURL(string url)
    {
        Application.OpenURL(url);
    }

    public static string GetMachineExperimentName(string machineName)
    {
        string overrideEspored = "GlobalMachineExperimentOverride";
        return UserManager.Instance.HasExperiment(overrideEspored)
            ? overrideEspored
            : "Machine" + machineName;
    }

    public static void SetupMachineExperiment(SlotConfig config, int machineVariant)
    {
        config.SymbolVariants.SetVariant(machineVariant);
        config.LayoutVariants.SetVariant(machineVariant);
        config.AnticipationVariant.SetVariant(machineVariant);
        config.PaylineVariants.SetVariant(machineVariant);
        if (config.HypeVariant != null)
        {
            config.HypeVariant.SetVariant(machineVariant);
        }

        if (config.MultiScatterJackpotConfigVariant != null)
        {
            config.MultiScatterJackpotConfigVariant.SetVariant(machineVariant);
        }

        if (config.RacingConfigVariant != null)
        {
            config.RacingConfigVariant.SetVariant(machineVariant);
        }

        if (config.WildBurstOptionsVariants != null)
        {
            config.WildBurstOptionsVariants.SetVariant(machineVariant);
        }

        if (config.WildBurstShapeVariants != null)
        {
            config.WildBurstShapeVariants.SetVariant(machineVariant);
        }

        if (config.WildBurstPositionWeightsVariants != null)
        {
            config.WildBurstPositionWeightsVariants.SetVariant(machineVariant);
        }

        var slsc = config as SingleLineSlotConfig;
        if (slsc != null)
        {
            slsc.PayoutConfigs.SetVariant(machineVariant);
            slsc.LossConfigVariants.SetVariant(machineVariant);
        }

        config.PayoutVariants.SetVariant(machineVariant);
    }

    public static RemoteTexture LoadAndCacheImage(tk2dSprite spriteContainer, string url)
    {
        if (!CachedImages.ContainsKey(url))
        {
            RemoteTexture newImage = AssetManager.Load<RemoteTexture>(url);
            CachedImages[url] = newImage;
        }

        if (CachedImages[url].Texture != null)
        {
            if (spriteContainer != null)
            {
                Tk2dUtil.SwitchToTexture(spriteContainer, CachedImages[url].Texture);
            }
        }
        else
        {
            CachedImages[url].OnComplete += remoteAsset =>
            {
                if (remoteAsset != null  
                    && (remoteAsset as RemoteTexture).Texture != null 
                    && spriteContainer != null)
                {
                    Tk2dUtil.SwitchToTexture(spriteContainer, (remoteAsset as RemoteTexture).Texture);
                }

            };
        }
        
        return CachedImages[url];
    }
}
