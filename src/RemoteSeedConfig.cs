/*
 * Drives a post-purchase seed feature from a JSON config of variants, and the user's experiment
 * value picks the variant. A purchase opens a window by storing an expiry date on the user,
 * IsActive tests that date, and IncrementSeedUse counts seeded spins and closes the window at the
 * variant's spin limit. The nested Request downloads the config while a timeout races it. If no
 * remote config has arrived by the deadline, it uses the file saved from the last good download,
 * then a config bundled in Resources. The callback fires once, possibly with null.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Engine;
using Newtonsoft.Json;

public class RemoteSeedConfig
{
    public const string CONFIG_NAME = "SeedConfig.txt";
    public const string CONFIG_NAME_LOCAL = "SeedConfig";

    private const string EXPERIMENT_NAME = "PostPurchase_Seed";
    private const string DATE_KEY = "PurchaseSeedExpire";
    private const string SEED_USE_KEY = "SeedCounter";

    public string FileVersion {get;set;}

    // hierarchy: Variant -> Machine ->Seed Features -> Seed Values
    public List<MachineSeedVariant> Variants {get;set;}

    /// <summary>
    /// Needs both a loaded config and a positive experiment value, so GetSeedVariant sees an index
    /// of at least 1 after these checks.
    /// </summary>
    public static bool IsEnabled()
    {
        return UserManager.Instance.SeedConfig != null &&
            UserManager.Instance.GetExperiment(EXPERIMENT_NAME) > 0;
    }

    public static bool IsActive(UserManager userManager)
    {
        if (!IsEnabled())
        {
            return false;
        }
        
        DateTime? d = userManager.User.GetDate(DATE_KEY);
        return d != null && DateTime.UtcNow < d;
    }

    public static void TryGrantPurchaseSeed()
    {
        if (!IsEnabled())
        {
            return;
        }

        UserManager userManager = UserManager.Instance;
        // An open window is left alone, so another purchase does not push its expiry further out.
        if (IsActive(userManager))
        {
            return;
        }

        // The activity check is skipped because the window is opened only after a variant is
        // found.
        MachineSeedVariant variantInfo = GetSeedVariant(userManager, false);
        if (variantInfo != null)
        {
            // Cooldown is in hours; with Cooldown 24 the window closes one day after the purchase.
            userManager.User.SetDate(DATE_KEY, DateTime.UtcNow + TimeSpan.FromHours(variantInfo.Cooldown));
            StatsManager.Instance.LogEvent("seedEnabled", new Dictionary<string, object> {
                {"trigger", "PostPurchase"}
            });
        }
    }

    public static bool IncrementSeedUse()
    {
        User user = UserManager.Instance.User;
        Resource spinsUsed = user.GetResource(SEED_USE_KEY);
        // The count is raised before the limit test: with SpinLimit 5, the first four calls return
        // true and the fifth returns false.
        spinsUsed.Count += 1;

        MachineSeedVariant variant = GetSeedVariant(UserManager.Instance);

        // With no active variant, the call returns true and closes nothing; reaching the limit
        // removes both the counter and the expiry, so IsActive turns false.
        if (variant != null && spinsUsed.Count >= variant.SpinLimit)
        {
            user.Resources.Remove(SEED_USE_KEY);
            user.Dates.Remove(DATE_KEY);
            StatsManager.Instance.LogEvent("seedDisabled", new Dictionary<string, object> {
                {"trigger", "PostPurchase"}
            });
            return false;
        }

        return true;
    }

    public static MachineSeedVariant GetSeedVariant(UserManager userManager, bool checkActive=true)
    {
        if (checkActive && !IsActive(userManager))
        {
            return null;
        }

        int variantIndex = UserManager.Instance.GetExperiment(EXPERIMENT_NAME);
        RemoteSeedConfig remoteConfig = userManager.SeedConfig;
        if (remoteConfig == null)
        {
            return null;
        }

        // Experiment values 1 to Count select variants 0 to Count-1, and larger values fall back
        // to the first variant; with three variants, 2 gives index 1 and 5 gives index 0.
        if (variantIndex > remoteConfig.Variants.Count)
        {
            variantIndex = 0;
        }
        else
        {
            variantIndex--;
        }

        return remoteConfig.Variants[variantIndex];
    }

    /*
     * Simple utility class for requesting the server version 
     * of this ConfigDescription maintaining backwards compatibility
     */
    public class Request
    {
        public RemoteSeedConfig Config { get; set; }
        public Action<RemoteSeedConfig> CompleteCallback { get; set; }
        /// <summary>
        /// Set when the timeout fires; a remote result arriving later neither replaces Config nor
        /// overwrites the saved file.
        /// </summary>
        private bool Expired { get; set; }

        private static string LocalFilePath
        {
            get { return Application.persistentDataPath + "/SeedConfig.txt"; }
        }

        public Request(Action<RemoteSeedConfig> onComplete)
        {
            if (onComplete == null)
            {
                throw new NullReferenceException("onComplete callback cant be null");
            }
            CompleteCallback = onComplete;
        }

        public void Start(float timeoutSeconds)
        {
            UnityRunner context = UnityRunner.Instance;
            context.StartCoroutine(CheckTimeout(timeoutSeconds));
            context.StartCoroutine(LoadRemote());
        }

        private IEnumerator CheckTimeout(float timeoutSeconds)
        {
            yield return new WaitForSeconds(timeoutSeconds);
            Expired = true;
            // The fallbacks run only if the download has produced no Config by the deadline; a
            // failed download just leaves Config null until then.
            if (Config == null)
            {
                string localPath = LocalFilePath;
                if (File.Exists(localPath))
                {
                    string fileText = File.ReadAllText(localPath);
                    if (!string.IsNullOrEmpty(fileText))
                    {
                        try
                        {
                            Config = JsonConvert.DeserializeObject<RemoteSeedConfig>(fileText);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Failed to deserialize local json file SeedConfig: " + e.Message);
                        }
                    }
                }

                if (Config == null)
                {
                    TextAsset asset = Resources.Load(CONFIG_NAME_LOCAL) as TextAsset;
                    if (asset != null)
                    {
                        try
                        {
                            Config = JsonConvert.DeserializeObject<RemoteSeedConfig>(asset.text);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Failed to deserialize local SeedConfig: " + e.Message);
                        }
                    }
                }

                // Called even when both fallbacks fail, so the caller still hears back, with null.
                TryNotifyComplete();
            }
        }

        private IEnumerator LoadRemote()
        {
            using(
                UnityEngine.Networking.UnityWebRequest remoteFile = 
                    UnityEngine.Networking.UnityWebRequest.Get(PlatformConstants.REMOTE_GAME_BASE + 
                        "/Content/" + PlatformConstants.GAME_VERSION + "/" + CONFIG_NAME)) 
            { 
                yield return remoteFile.Send();
                if (!Expired && remoteFile.IsSuccessfulRequest())
                {
                    try
                    {
                        string fileContent = Util.RemoveBOMFromData(remoteFile.downloadHandler.data);
                        Config = JsonConvert.DeserializeObject<RemoteSeedConfig>(fileContent);
                        // The callback fires before the file is saved, and the file is written
                        // only if the text deserialized without error.
                        TryNotifyComplete();
                        File.WriteAllText(LocalFilePath, fileContent);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Failed to deserialize remote SeedConfig.txt: " + e.Message);
                    }
                }
            }
        }

        private void TryNotifyComplete()
        {
            if (CompleteCallback != null)
            {
                CompleteCallback(Config);
                // Clearing the callback turns later calls into no-ops, so it runs at most once.
                CompleteCallback = null;
            }
        }
    }
}
