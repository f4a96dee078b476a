/*
 * Loads the game's remote configuration from one of several sources and passes each of its
 * sections to the game's manager singletons. LoadFromWeb is a coroutine that tries a gzip copy
 * first and then a plain copy. LoadFromDisk picks between a saved disk copy and the bundled app
 * copy by version. Both hand the parsed dictionary to PopulateConfigData, which parses every
 * section and then records the version and the FTUE spin cap. UpdateGameFromConfig later pushes
 * the stored experiment overrides and spin cap into the user and game config. Static fields keep
 * the last version, the source label and the spin cap across instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using Collapsing;
using Engine;
using ProtoBuf;
using Wellezo.Economy;

/// <summary>
/// Loaded, CancelWebLoad and ExperimentOverrides belong to each instance, while the version, the
/// source label and MaxFtueSpins are static and shared by every instance.
/// </summary>
[Serializable]
public class RemoteConfig
{
    /// <summary>
    /// Holds -2 until the first PopulateConfigData call replaces it with the version read from the
    /// config object; LastLoadedVersion exposes it read-only.
    /// </summary>
    protected static int lastLoadedVersion = -2;

    public const string CONFIG_NAME = "Config.txt";
    public const string COMPRESSED_SUFFIX = ".gz";
    
    /// <summary>
    /// Set to "CompressedWeb", "Web", "Disk" or "App" only after a populate from that source has
    /// run; it stays null before any load.
    /// </summary>
    public static string CONFIG_LOADED_FROM;

    public static int LastLoadedVersion { get { return lastLoadedVersion; } }

    /// <summary>
    /// Becomes true at the end of PopulateConfigData and is never reset here, so after one
    /// successful load it stays true even if a later web load fails.
    /// </summary>
    public bool Loaded;
    /// <summary>
    /// Checked after each web request completes; when true, LoadFromWeb stops before parsing, so
    /// the response is discarded and no state changes.
    /// </summary>
    public bool CancelWebLoad;
    /// <summary>
    /// Static default of 150, replaced only by a config value other than -1, and copied into
    /// GameConfig by UpdateGameFromConfig.
    /// </summary>
    public static int MaxFtueSpins = 150;
    /// <summary>
    /// Rebuilt by ParseExperiments whenever an experiments list is found, and read by
    /// UpdateGameFromConfig.
    /// </summary>
    public List<ExperimentData> ExperimentOverrides = new List<ExperimentData>();

    /// <summary>
    /// Coroutine that fetches the config over HTTP: the gzip copy first, then the plain copy only
    /// if the first could not be used. It yields on each request, and each request is disposed by
    /// its using block before the next one starts.
    /// </summary>
    public IEnumerator LoadFromWeb()
    {
        // Whole seconds since the Unix epoch, appended as the t query parameter so the URL changes
        // every second and an HTTP cache does not return an earlier response.
        int timestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
        using (UnityWebRequest compressedFile = UnityWebRequest.Get(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + CONFIG_NAME + COMPRESSED_SUFFIX + "?t=" + timestamp))
        {
            yield return compressedFile.Send();
            if (CancelWebLoad)
            {
                yield break;
            }
            // A null result means the compressed copy could not be loaded or parsed; control then
            // leaves this using block and falls through to the uncompressed request below.
            Dictionary<string, object> onWebCompressedConfigObject = Util.LoadCompressedConfigObjectFromWeb(compressedFile, CONFIG_NAME);

            if (onWebCompressedConfigObject != null)
            {
                PopulateConfigData(onWebCompressedConfigObject);
                CONFIG_LOADED_FROM = "CompressedWeb";
                
                // Success ends the coroutine, so the plain copy is never fetched.
                yield break;
            }
        }

        using (UnityWebRequest remoteFile = UnityWebRequest.Get(PlatformConstants.REMOTE_GAME_BASE + "/Content/" + PlatformConstants.GAME_VERSION + "/" + CONFIG_NAME + "?t=" + timestamp))
        {
            yield return remoteFile.Send();
            if (CancelWebLoad)
            {
                yield break;
            }
            Dictionary<string, object> onWebConfigObject = Util.LoadDeserializedConfigObjectFromWeb(remoteFile, CONFIG_NAME);
            // If the plain copy also yields null, the coroutine ends without a populate, leaving
            // the previous config, the Loaded flag and CONFIG_LOADED_FROM as they were.
            if (onWebConfigObject == null)
            {
                yield break;
            }
            PopulateConfigData(onWebConfigObject);
            CONFIG_LOADED_FROM = "Web";
        }
    }

    /// <summary>
    /// Synchronous alternative to LoadFromWeb that chooses between the bundled config and a copy
    /// saved on disk.
    /// </summary>
    public void LoadFromDisk()
    {
        // The bundled copy is looked up by name without its extension, so "Config.txt" becomes
        // "Config"; the disk copy keeps the full file name.
        Dictionary<string, object> appConfigObject = Util.LoadDeserializedConfigObjectFromApp(CONFIG_NAME.Replace(".txt", ""));
        Dictionary<string, object> diskConfigObject = Util.LoadDeserializedConfigObjectFromDisk(CONFIG_NAME);

        // The disk copy is used only if it exists and Util.IsNewerVersionThan reports it as newer
        // than the bundled one; in every other case the bundled copy is populated.
        if (diskConfigObject != null && Util.IsNewerVersionThan(diskConfigObject, appConfigObject))
        {
            PopulateConfigData(diskConfigObject);
            CONFIG_LOADED_FROM = "Disk";
        }
        else
        {
            PopulateConfigData(appConfigObject);
            CONFIG_LOADED_FROM = "App";
        }

    }

    /// <summary>
    /// Experiments and purchase config are parsed on every call; each other section is parsed only
    /// if its key is present, so a config that omits a section leaves that manager's earlier data
    /// in place. The order matters: Events is handled before FeatureEvents, so the reset in
    /// ParseGameEvents happens before feature events are added, and packages are built inside
    /// ParsePurchaseConfig before special offers are checked against them.
    /// </summary>
    public void PopulateConfigData(Dictionary<string, object> configObject)
    {
        ParseExperiments(configObject);
        ParsePurchaseConfig(configObject);

        if (configObject.ContainsKey("StartingResources"))
        {
            ParseStartingResources(configObject);
        }
        if (configObject.ContainsKey("Events"))
        {
            ParseGameEvents(configObject);
        }
        if (configObject.ContainsKey("FeatureEvents"))
        {
            ParseFeatureEvents(configObject);
        }
        if (configObject.ContainsKey("Sweepstakes"))
        {
            ParseSweepstakes(configObject);
        }
        if (configObject.ContainsKey("MachineEvents"))
        {
            ParseMachineEvents(configObject);
        }
        if (configObject.ContainsKey("Challenges"))
        {
            ParseChallenges(configObject);
        }
        if (configObject.ContainsKey("PiggyBanks"))
        {
            ParsePiggyBanks(configObject);
        }
        if (configObject.ContainsKey("RTTournaments"))
        {
            ParseTournaments(configObject);
        }
        if (configObject.ContainsKey("RocketCards"))
        {
            ParseRocketCards(configObject);
        }
        if (configObject.ContainsKey("Notifications"))
        {
            ParseNotifications(configObject);
        }
        if (configObject.ContainsKey("Campaign"))
        {
            ParseCampaign(configObject);
        }
        if (configObject.ContainsKey("LobbyCarousel"))
        {
            ParseLobbyCarousel(configObject);
        }
        if (configObject.ContainsKey("PurchaseProtection"))
        {
            ParsePurchaseProtection(configObject);
        }
        if (configObject.ContainsKey("ScratcherConfig"))
        {
            ParseScratchers(configObject);
        }
        if (configObject.ContainsKey("Cohorts"))
        {
            // These sections pass the raw value through an as cast, so a value of the wrong shape
            // reaches the manager as null.
            ConfigManager.Instance.ParseCohorts(configObject["Cohorts"] as List<object>);
        }
        if (configObject.ContainsKey("Bundles"))
        {
            ConfigManager.Instance.ParseBundles(configObject["Bundles"] as Dictionary<string, object>);
        }
        if (configObject.ContainsKey("LobbyLayouts"))
        {
            ConfigManager.Instance.ParseLobbyLayouts(configObject["LobbyLayouts"] as List<object>);
        }
        if (configObject.ContainsKey("MachineBets"))
        {
            ConfigManager.Instance.ParseMachineBets(configObject["MachineBets"] as List<object>);
        }
        if (configObject.ContainsKey("Mastery"))
        {
            ConfigManager.Instance.ParseMachineMasteryLevels(configObject["Mastery"] as List<object>);
        }
        if (configObject.ContainsKey("PurchaseSweetener"))
        {
            PurchaseSweetenerManager.Instance.ParsePurchaseSweetener(configObject["PurchaseSweetener"] as Dictionary<string, object>);
        }
        if (configObject.ContainsKey("CRM"))
        {
            ConfigManager.Instance.ParseCRM(configObject["CRM"] as Dictionary<string, object>);
        }

        // The version, economy experiment and starting-credits variant are read after all the
        // sections, on every call.
        lastLoadedVersion =  Util.GetVersionFromObject(configObject);

        ConfigManager.Instance.MasterEconomyExperiment = Util.GetMasterEconomyExperiment(configObject);
        ConfigManager.Instance.StartingCreditsVariant = Util.GetStartingCreditsVariant(configObject);
        
        var ftueSpins = Util.GetIntFromObjectByString(configObject, "MaxFtueSpins");
        // A lookup result of -1 keeps the current value, so a previous 150 stays 150; any other
        // result, such as 200, replaces it.
        MaxFtueSpins = ftueSpins == -1 ? MaxFtueSpins : ftueSpins;

        // Set last, so an exception thrown by any parser above leaves Loaded unchanged.
        Loaded = true;
    }

    private void ParsePurchaseProtection(Dictionary<string, object> configObject)
    {
        PurchaseManager purchaseManager = PlatformConstants.PurchaseManager;
        if (purchaseManager == null)
        {
            return;
        }

        Dictionary<string, object> purchaseProtection = configObject["PurchaseProtection"] as Dictionary<string, object>;
        if (purchaseProtection == null)
        {
            return;
        }
        if (purchaseProtection.ContainsKey("MaxGrants"))
        {
            purchaseManager.PurchaseProtection.PurchaseProtectionMaxGrants = Convert.ToInt32(purchaseProtection["MaxGrants"]);
        }
        if (purchaseProtection.ContainsKey("MinSpins"))
        {
            purchaseManager.PurchaseProtection.PurchaseProtectionMinSpins = Convert.ToInt32(purchaseProtection["MinSpins"]);
        }
        if (purchaseProtection.ContainsKey("MaxSpins"))
        {
            purchaseManager.PurchaseProtection.PurchaseProtectionMaxSpins = Convert.ToInt32(purchaseProtection["MaxSpins"]);
        }
        if (purchaseProtection.ContainsKey("MaxBank"))
        {
            purchaseManager.PurchaseProtection.PurchaseProtectionMaxBank = Convert.ToDouble(purchaseProtection["MaxBank"]);
        }
        if (purchaseProtection.ContainsKey("Amount"))
        {
            purchaseManager.PurchaseProtection.PurchaseProtectionAmount = Convert.ToDouble(purchaseProtection["Amount"]);
        }
    }

    private void ParseScratchers(Dictionary<string, object> configObject)
    {
        // Both managers receive the same ScratcherConfig dictionary: the scratcher definitions
        // first, then the scratcher events.
        ScratcherManager.Instance.ParseScratchers(configObject["ScratcherConfig"] as Dictionary<string, object>);
        ScratcherEventManager.Instance.ParseScratcherEvents(configObject["ScratcherConfig"] as Dictionary<string, object>);
    }

    /// <summary>
    /// Chooses the tournament server address. When Address has two or more entries, the second is
    /// used if the user's VIP tier meets VIPTierRequirement; otherwise the first is used. For
    /// example, addresses [a, b] with tier 2 and requirement 3 give a. An empty list leaves
    /// IPAddress unchanged.
    /// </summary>
    private void ParseTournaments(Dictionary<string, object> configObject)
    {
        RTTournamentManager rtt = RTTournamentManager.Instance;
        if (rtt == null)
        {
            return;
        }

        Dictionary<string, object> tournaments = configObject["RTTournaments"] as Dictionary<string, object>;
        if (tournaments == null)
        {
            return;
        }

        //Have to use this for now. In ZALRATOR.Base the Address has two, and newer Address's have just a single entry.
        if (tournaments.ContainsKey("Address"))
        {
            List<object> addresses = tournaments["Address"] as List<object>;

            // The requirement is read from the top-level config object and defaults to 0. The
            // direct (int) cast unboxes, so the stored value has to be a boxed int.
            int requiredVIPTier = configObject.ContainsKey("VIPTierRequirement") ? (int)configObject["VIPTierRequirement"] : 0;
            if (addresses.Count > 1 &&
                VIPUserEx.CalculateVIPTier(UserManager.Instance.User) >= requiredVIPTier)
            {
                rtt.IPAddress = addresses[1] as string;
            }
            else if (addresses.Count > 0)
            {
                rtt.IPAddress = addresses[0] as string;
            }
        }
    }

    private void ParseRocketCards(Dictionary<string, object> configObject)
    {
        // The album set is cleared before albums are registered again, so a RocketCards section
        // without Albums leaves no albums at all.
        RocketCardManager.Instance.ResetAlbum();

        
        Dictionary<string, object> rocketCards = configObject["RocketCards"] as Dictionary<string, object>;
        if (rocketCards.ContainsKey("Albums"))
        {
            List<object> albums = rocketCards["Albums"] as List<object>;
            foreach (object album in albums)
            {
                RocketCardManager.Instance.RegisterAlbum(new RocketCardAlbum().ParseConfig(album as Dictionary<string, object>));
            }
        }
    }

    /// <summary>
    /// ExperimentsAndroid takes precedence over Experiments when both keys exist. With neither key
    /// the list is empty, so ExperimentOverrides is cleared. If the chosen key holds something
    /// other than a list, the as cast gives null and the previous overrides are kept.
    /// </summary>
    private void ParseExperiments(Dictionary<string, object> configObject)
    {
        List<object> experiments;

        if (configObject.ContainsKey("ExperimentsAndroid"))
        {
            experiments = configObject["ExperimentsAndroid"] as List<object>;
        }
        else if (configObject.ContainsKey("Experiments"))
        {
            experiments = configObject["Experiments"] as List<object>;
        }
        else
        {
            experiments = new List<object>();
        }

        if (experiments != null)
        {
            ExperimentOverrides = new List<ExperimentData>();
            foreach (object experiment in experiments)
            {
                ExperimentData experimentOut = new ExperimentData();
                var experimentData = experiment as Dictionary<string, object>;
                // Entries that are not dictionaries, or that lack Name, Type or Value, are skipped
                // without an error; HashMethod, Salt, InstallOnly and AllowHoldout are optional.
                if (experimentData == null)
                {
                    continue;
                }

                var salt = experimentOut.Name;
                if (experimentData.ContainsKey("Salt"))
                {
                    salt = experimentData["Salt"] as string;
                }

                if (!experimentData.ContainsKey("Name"))
                {
                    continue;
                }

                if (!experimentData.ContainsKey("Type"))
                {
                    continue;
                }

                if (!experimentData.ContainsKey("Value"))
                {
                    continue;
                }

                // Optional keys
                if (experimentData.ContainsKey("HashMethod"))
                {
                    experimentOut.HashMethod = experimentData["HashMethod"] as string;
                }
                
                experimentOut.Name = experimentData["Name"] as string;
                experimentOut.Salt = salt;
                experimentOut.Type = experimentData["Type"] as string;
                // Convert.ToInt32 accepts numeric types and numeric strings; a non-numeric string
                // throws and stops the rest of PopulateConfigData.
                experimentOut.Value = Convert.ToInt32(experimentData["Value"]);
                // Both flags are false when their key is absent and otherwise follow
                // Convert.ToBoolean, which also accepts "true" and "false" strings.
                experimentOut.InstallOnly = experimentData.ContainsKey("InstallOnly") && Convert.ToBoolean(experimentData["InstallOnly"]);
                experimentOut.AllowHoldout = experimentData.ContainsKey("AllowHoldout") && Convert.ToBoolean(experimentData["AllowHoldout"]);
                ExperimentOverrides.Add(experimentOut);
            }
        }
    }

    /// <summary>
    /// Without PurchaseConfig it logs and returns, leaving packages, display sets, sales and offers
    /// from any earlier load untouched. Packages are parsed first because ParseSpecialOffers looks
    /// packages up by name. Display sets are reset and then rebuilt for a fixed list of pages, plus
    /// the currency's purchase page when a ResourceConfig exists; a page missing from the config
    /// ends up with no display set.
    /// </summary>
    private void ParsePurchaseConfig(Dictionary<string, object> configObject)
    {
        if (!configObject.ContainsKey("PurchaseConfig"))
        {
            Debug.LogError("No purchase conig found.");
            return;
        }

        Dictionary<string, object> purchaseConfig = configObject["PurchaseConfig"] as Dictionary<string, object>;

        ParsePackages(purchaseConfig);

        PlatformConstants.PurchaseManager.ResetPageDisplaySet();

        ParseDisplaySet(purchaseConfig, "MainPage");
        ResourceConfig currency = PlatformConstants.GetConfig<ResourceConfig>();
        if (currency != null)
        {
            ParseDisplaySet(purchaseConfig, currency.PurchasePageName);
        }
        ParseDisplaySet(purchaseConfig, "OutOfCreditsPage");
        ParseDisplaySet(purchaseConfig, "SalePage");
        ParseDisplaySet(purchaseConfig, "VIPPage");
        ParseDisplaySet(purchaseConfig, "PiggyBankPage");
        ParseDisplaySet(purchaseConfig, "PromotionUpsellPage");

        ParseSales(purchaseConfig);
        ParseSpecialOffers(purchaseConfig);
    }

    /// <summary>
    /// A missing or non-list Sales value returns before ResetSales, so earlier sales survive. Name,
    /// PercentExtraCredits, Duration and CoolDown must be present in each entry, or the indexer
    /// throws.
    /// </summary>
    private static void ParseSales(Dictionary<string, object> purchaseConfig)
    {
        List<object> sales = purchaseConfig.ContainsKey("Sales") ? purchaseConfig["Sales"] as List<object> : null;
        if (sales == null)
        {
            return;
        }

        // Cleared only after a valid list is found, so each load replaces the sales rather than
        // adding to them.
        SaleManager.Instance.ResetSales();

        foreach (object sale in sales)
        {
            Dictionary<string, object> saleData = sale as Dictionary<string, object>;
            if (saleData == null)
            {
                continue;        
            }

            string saleName = saleData["Name"] as string;
            Int32 priority = saleData.ContainsKey("Priority") ? Convert.ToInt32(saleData["Priority"]) : 0;
            float percentExtraCredits = Convert.ToSingle(saleData["PercentExtraCredits"]);

            // Duration is in fractional hours and is split into whole hours, minutes and seconds
            // by repeated truncation; for example, 1.75 gives 1 h, 45 min and 0 s. Fractions of a
            // second are dropped.
            double duration = Convert.ToDouble(saleData["Duration"]);
            int durationHours = (int)duration;
            double durationMinutes = (duration - durationHours) * 60;
            double durationSeconds = (durationMinutes - (int)durationMinutes) * 60;

            double coolDown = Convert.ToDouble(saleData["CoolDown"]);
            int coolDownHours = (int)coolDown;
            double coolDownMinutes = (coolDown - coolDownHours) * 60;
            double coolDownSeconds = (coolDownMinutes - (int)coolDownMinutes) * 60;

            // Default to 30 minutes if none is set
            double lobbyCoolDown = saleData.ContainsKey("LobbyDialogCoolDown") ? Convert.ToDouble(saleData["LobbyDialogCoolDown"]) : 0.5;
            int lobbyCoolDownHours = (int)lobbyCoolDown;
            double lobbyCoolDownMinutes = (lobbyCoolDown - lobbyCoolDownHours) * 60;
            double lobbyCoolDownSeconds = (lobbyCoolDownMinutes - (int)lobbyCoolDownMinutes) * 60;

            // The as bool? cast accepts only a boxed bool, so a string such as "true" counts as
            // false here, unlike the Convert.ToBoolean used elsewhere.
            bool addsToVIP = saleData.ContainsKey("AddsToVIP") && (saleData["AddsToVIP"] as bool? ?? false);

            // Default to "sale_text" if none specified
            string titleGraphic = saleData.ContainsKey("TitleGraphic") ? saleData["TitleGraphic"] as string : "sale_text";

            // A missing Conditions key gives an empty list rather than null.
            List<Condition> conditions = saleData.ContainsKey("Conditions") ? Condition.ParseConditions(saleData["Conditions"] as List<object>, String.Empty) : new List<Condition>();

            bool moveTopDialogToPurchase = saleData.ContainsKey("SkipToBuyPage") && (saleData["SkipToBuyPage"] as bool? ?? false);

            List<IModuleDataObject> moduleDataObjects = new List<IModuleDataObject>();

            // Each grant entry needs Name and Count, with Count read as a long; entries that are
            // not dictionaries are skipped.
            if (saleData.ContainsKey("ResourceGrant"))
            {
                List<Engine.Resource> resources = new List<Engine.Resource>();
                List<object> resourcesData = saleData["ResourceGrant"] as List<object>;
                foreach (object resourceData in resourcesData)
                {
                    Dictionary<string, object> currentResource = resourceData as Dictionary<string, object>;
                    if (currentResource == null)
                    {
                        continue;
                    }

                    Engine.Resource convergenceResource = new Engine.Resource
                                                          {
                                                              Name = currentResource["Name"] as string,
                                                              Count = Convert.ToInt64(currentResource["Count"])
                                                          };

                    resources.Add(convergenceResource);
                }

                // Only need to add if we have resources in here
                if (resources.Count > 0)
                {
                    moduleDataObjects.Add(new ResourceDataObject { Resources = resources });
                }
            }

            // The three TimeSpans are built from the truncated parts; for example, a CoolDown of
            // 24.5 becomes 24 h 30 min.
            SaleManager.Instance.AddSale(new Sale(saleName, titleGraphic, priority, percentExtraCredits, moduleDataObjects, conditions, new TimeSpan(durationHours, (int)durationMinutes, (int)durationSeconds), new TimeSpan(coolDownHours, (int)coolDownMinutes, (int)coolDownSeconds), new TimeSpan(lobbyCoolDownHours, (int)lobbyCoolDownMinutes, (int)lobbyCoolDownSeconds), addsToVIP, moveTopDialogToPurchase));
        }
    }

    /// <summary>
    /// As in ParseSales, a missing list returns before ResetOffers. Entries without Name or
    /// PercentExtraCredits are skipped, and Trigger and Package must be present or the indexer
    /// throws. CoolDown defaults to 0, giving a zero TimeSpan; Duration and OfferVersion default to
    /// 0 and are passed on as integers.
    /// </summary>
    private void ParseSpecialOffers(Dictionary<string, object> purchaseConfig)
    {
        List<object> specialOffers = purchaseConfig.ContainsKey("SpecialOffers") ? purchaseConfig["SpecialOffers"] as List<object> : null;
        if (specialOffers == null)
        {
            return;
        }

        SpecialOfferManager.Instance.ResetOffers();

        foreach (object specialOffer in specialOffers)
        {
            Dictionary<string, object> offerData = specialOffer as Dictionary<string, object>;
            if (offerData == null || !offerData.ContainsKey("Name") || !offerData.ContainsKey("PercentExtraCredits"))
            {
                continue;
            }

            string offerName = offerData["Name"] as string;
            float percentExtraCredits = Convert.ToSingle(offerData["PercentExtraCredits"]);
            double coolDown = offerData.ContainsKey("CoolDown") ? Convert.ToDouble(offerData["CoolDown"]) : 0;
            int version = offerData.ContainsKey("OfferVersion") ? Convert.ToInt32(offerData["OfferVersion"]) : 0;
            int duration = offerData.ContainsKey("Duration") ? Convert.ToInt32(offerData["Duration"]) : 0;

            // Split as in ParseSales: 0.25 gives 0 h, 15 min and 0 s.
            int coolDownHours = (int)coolDown;
            double coolDownMinutes = (coolDown - coolDownHours) * 60;
            double coolDownSeconds = (coolDownMinutes - (int)coolDownMinutes) * 60;

            string imageURL = offerData.ContainsKey("ImageURL") ? offerData["ImageURL"] as string : null;
            string prefabOverride = offerData.ContainsKey("PrefabOverride") ? offerData["PrefabOverride"] as string : null;

            string oldPriceOverride = offerData.ContainsKey("OldPriceFormat") ? offerData["OldPriceFormat"] as string : null;
            string newPriceOverride = offerData.ContainsKey("NewPriceFormat") ? offerData["NewPriceFormat"] as string : null;

            List<Condition> conditions = offerData.ContainsKey("Conditions") ? Condition.ParseConditions(offerData["Conditions"] as List<object>, String.Empty) : new List<Condition>();

            bool ignoreVIPLogic = offerData.ContainsKey("IgnoreVIPLogic") && Convert.ToBoolean(offerData["IgnoreVIPLogic"]);

            Trigger offerTrigger = Trigger.ParseTrigger(offerData["Trigger"]);

            string packageName = offerData["Package"] as string;

            List<IModuleDataObject> moduleDataObjects = new List<IModuleDataObject>();

            if (offerData.ContainsKey("ResourceGrant"))
            {
                List<Engine.Resource> resources = new List<Engine.Resource>();
                List<object> resourcesData = offerData["ResourceGrant"] as List<object>;
                foreach (object resourceData in resourcesData)
                {
                    Dictionary<string, object> currentResource = resourceData as Dictionary<string, object>;
                    if (currentResource == null)
                    {
                        continue;
                    }

                    Engine.Resource resource = new Engine.Resource
                                                          {
                                                              Name = currentResource["Name"] as string,
                                                              Count = Convert.ToInt64(currentResource["Count"])
                                                          };

                    resources.Add(resource);
                }

                // Only need to add if we have resources in here
                if (resources.Count > 0)
                {
                    moduleDataObjects.Add(new ResourceDataObject { Resources = resources });
                }
            }

            // Special Offer package generates its name from the originating event instead of being serialized here. No validation needed.
            if (string.IsNullOrEmpty(packageName) || (!packageName.ToLower().Contains("auto_") && PlatformConstants.PurchaseManager.GetPackageByName(packageName) == null))
            {
                // Names containing "auto_" in any letter case skip the lookup; any other name must
                // already be known to PurchaseManager, which ParsePackages filled earlier. A
                // failed check drops the offer, along with the resource grants built above.
                Debug.LogError("Invalid package name specified for special offer: " + packageName);
                continue;
            }

            SpecialOfferManager.Instance.AddOffer(new SpecialOffer(offerName, imageURL, percentExtraCredits, moduleDataObjects, conditions, offerTrigger, packageName, prefabOverride, oldPriceOverride, newPriceOverride, ignoreVIPLogic, new TimeSpan(coolDownHours, (int)coolDownMinutes, (int)coolDownSeconds), duration, version));
        }
    }

    /// <summary>
    /// Clears the event manager, then adds one GameEvent per entry straight to its Events list.
    /// Name, ImageURL, FontColor, ComingSoon, StartNotifTitle and StartNotifSubtitle must all be
    /// present.
    /// </summary>
    private void ParseGameEvents(Dictionary<string, object> gameConfig)
    {
        List<object> events = gameConfig.ContainsKey("Events") ? gameConfig["Events"] as List<object> : null;
        if (events == null)
        {
            return;
        }

        GameEventManager.Instance.ResetEvents();

        foreach (object promotionEvent in events)
        {
            var promoEvent = promotionEvent as Dictionary<string, object>;
            string eventName = promoEvent["Name"] as string;
            string eventImageURL = promoEvent["ImageURL"] as string;
            string eventFontColor = promoEvent["FontColor"] as string;
            // FontColor is read as hex RRGGBBAA. If parsing throws, hex keeps uint.MaxValue and
            // the color comes out opaque white.
            uint hex = uint.MaxValue;
            try
            {
                hex = Convert.ToUInt32(eventFontColor, 16);
            }
            catch
            {
            }

            // Each byte is scaled to the range 0 to 1: "FF0000FF" gives opaque red (1, 0, 0, 1),
            // while a six-digit "FF0000" is 0x00FF0000 and gives (0, 1, 0, 0), a fully transparent
            // green.
            Color color = new Color((float)((hex >> 24) & 255) / 255, (float)((hex >> 16) & 255) / 255, (float)((hex >> 8) & 255) / 255, (float)((hex >> 0) & 255) / 255);
            string eventComingSoon = promoEvent["ComingSoon"] as string;

            string eventStartNotifTitle = promoEvent["StartNotifTitle"] as string;
            string eventStartNotifSubtitle = promoEvent["StartNotifSubtitle"] as string;

            List<Condition> eventConditions = promoEvent.ContainsKey("Conditions") ? Condition.ParseConditions(promoEvent["Conditions"] as List<object>, String.Empty) : new List<Condition>();
            // Modifiers also receive the whole event dictionary.
            List<Modifier> eventModifiers = promoEvent.ContainsKey("Modifiers") ? Modifier.ParseModifiers(promoEvent["Modifiers"] as List<object>, promoEvent) : new List<Modifier>();

            GameEventManager.Instance.Events.Add(new GameEvent(eventName, eventImageURL, color, eventComingSoon, eventStartNotifTitle, eventStartNotifSubtitle, eventConditions, eventModifiers));
        }
    }

    /// <summary>
    /// Builds a new list and assigns it in one step, so the manager's previous sweepstakes are
    /// replaced rather than added to.
    /// </summary>
    private void ParseSweepstakes(Dictionary<string, object> gameConfig)
    {
        List<object> events = gameConfig.ContainsKey("Sweepstakes") ? gameConfig["Sweepstakes"] as List<object> : null;
        if (events == null)
        {
            return;
        }

        List<SweepstakesEvent> sweepstakesEvents = new List<SweepstakesEvent>();
        foreach (object sweepstakes in events)
        {
            var sweepstake     = sweepstakes as Dictionary<string,object>;
            SweepstakesEvent e = SweepstakesEvent.BuildFromConfig(sweepstake);
            sweepstakesEvents.Add(e);
        }
        SweepstakesMananger.Instance.Sweepstakes = sweepstakesEvents;
    }


    private void ParseFeatureEvents(Dictionary<string, object> gameConfig)
    {
        Dictionary<string, object> events = gameConfig.ContainsKey("FeatureEvents") ? gameConfig["FeatureEvents"] as Dictionary<string, object> : null;
        if (events == null)
        {
            return;
        }

        // MaxRunningEvents is required. Queues are added through AddQueue with no reset here, and
        // promotion events are passed to ParseRocketEventsFromConfig, which handles a missing
        // list.
        GameEventManager.Instance.PromotionQueueManager.MaxRunningEvents = Convert.ToInt32(events["MaxRunningEvents"]);

        List<object> queueConfigs = events.ContainsKey("FeatureEventsQueues") ? events["FeatureEventsQueues"] as List<object> : null;

        if (queueConfigs != null)
        {
            foreach (object queueConfig in queueConfigs)
            {
                var queueData = queueConfig as Dictionary<string, object>;
                PromotionEventQueue queue = new PromotionEventQueue(queueData);
                GameEventManager.Instance.AddQueue(queue);
            }
        }

        List<object> promotionEvents = events.ContainsKey("PromotionEvents") ? events["PromotionEvents"] as List<object> : null;

        ParseRocketEventsFromConfig(promotionEvents);
    }

    /// <summary>
    /// Sorts each entry into one of three event kinds. A Promotion key yields a PromotionEvent
    /// built from that promotion and the optional UsesTopBar flag. Otherwise a Sweepstakes key
    /// yields a PromotionEvent with an empty Promotion and no top bar. Anything else becomes a
    /// plain GameEvent. All three are added through AddEvent, and the shared fields are read as in
    /// ParseGameEvents.
    /// </summary>
    private void ParseRocketEventsFromConfig(List<object> gameEvents)
    {
        if (gameEvents == null)
        {
            return;
        }

        foreach (var promotionEvent in gameEvents)
        {
            Dictionary<string, object> promoEvent = promotionEvent as Dictionary<string, object>;
            string eventName = promoEvent["Name"] as string;
            string eventImageURL = promoEvent["ImageURL"] as string;
            string eventFontColor = promoEvent["FontColor"] as string;
            uint hex = uint.MaxValue;
            try
            {
                hex = Convert.ToUInt32(eventFontColor, 16);
            }
            catch
            {
            }

            Color color = new Color((float)((hex >> 24) & 255) / 255, (float)((hex >> 16) & 255) / 255, (float)((hex >> 8) & 255) / 255, (float)((hex >> 0) & 255) / 255);
            string eventComingSoon = promoEvent["ComingSoon"] as string;

            string eventStartNotifTitle = promoEvent["StartNotifTitle"] as string;
            string eventStartNotifSubtitle = promoEvent["StartNotifSubtitle"] as string;

            List<Condition> eventConditions = promoEvent.ContainsKey("Conditions") ? Condition.ParseConditions(promoEvent["Conditions"] as List<object>, String.Empty) : new List<Condition>();
            List<Modifier> eventModifiers = promoEvent.ContainsKey("Modifiers") ? Modifier.ParseModifiers(promoEvent["Modifiers"] as List<object>, promoEvent) : new List<Modifier>();

            // These are optional.
            string targetedMachine = promoEvent.ContainsKey("TargetedMachine") ? promoEvent["TargetedMachine"] as string : string.Empty;
            // An absent optional key gives string.Empty, while a present value that is not a
            // string gives null.
            string buyActionPackage = promoEvent.ContainsKey("BuyActionPackage") ? promoEvent["BuyActionPackage"] as string : string.Empty;

            // Promotion is checked first, so an entry with both Promotion and Sweepstakes becomes
            // a full promotion.
            if (promoEvent.ContainsKey("Promotion"))
            {
                Dictionary<string, object> promotionData = promoEvent["Promotion"] as Dictionary<string, object>;

                bool usesTopBDialog = false;
                // Defaults to false; Convert.ToBoolean also accepts "true" and "false" strings.
                if (promoEvent.ContainsKey("UsesTopBar"))                {
                    usesTopBDialog = Convert.ToBoolean( promoEvent["UsesTopBar"]);
                }

                // The Promotion receives both its own dictionary and the whole event entry.
                Promotion promo = new Promotion(promotionData, promoEvent);
                
                PromotionEvent promotionEventModel = new PromotionEvent(eventName, eventImageURL, color, eventComingSoon, eventStartNotifTitle, eventStartNotifSubtitle, eventConditions, eventModifiers, targetedMachine, buyActionPackage, promo, usesTopBDialog);
                GameEventManager.Instance.AddEvent(promotionEventModel);
            }
            else if (promoEvent.ContainsKey("Sweepstakes"))
            {
                Promotion promo = new Promotion();
                PromotionEvent promotionEventModel = new PromotionEvent(eventName, eventImageURL, color, eventComingSoon, eventStartNotifTitle, eventStartNotifSubtitle, eventConditions, eventModifiers, targetedMachine, buyActionPackage, promo, false);
                GameEventManager.Instance.AddEvent(promotionEventModel);
            }
            else
            {
                GameEvent gameEvent = new GameEvent(eventName, eventImageURL, color, eventComingSoon, eventStartNotifTitle, eventStartNotifSubtitle, eventConditions, eventModifiers);
                GameEventManager.Instance.AddEvent(gameEvent);
            }
        }

    }

    private void ParseMachineEvents(Dictionary<string, object> gameConfig)
    {
        // Forwarded only when the section is a dictionary; otherwise the manager keeps its
        // previous machine events.
        Dictionary<string, object> events = gameConfig.ContainsKey("MachineEvents") ? gameConfig["MachineEvents"] as Dictionary<string, object> : null;
        if (events != null)
        {
            MachineEventManager.Instance.ParseConfig(events);
        }
    }

    private void ParseStartingResources(Dictionary<string, object> gameConfig)
    {
        List<object> resources = gameConfig["StartingResources"] as List<object>;
        UserManager.Instance.SetStartingResources(resources);
    }

    private void ParseChallenges(Dictionary<string, object> gameConfig)
    {
        List<object> challenges = gameConfig["Challenges"] as List<object>;
        // RandomChallenges is optional and is read only here, so it is applied only when a
        // Challenges section exists.
        ChallengeManager.Instance.SetChallenges(Challenge.ParseChallenges(challenges), true);

        if (gameConfig.ContainsKey("RandomChallenges"))
        {
            Dictionary<string, object> randomChallenges = gameConfig["RandomChallenges"] as Dictionary<string, object>;
            ChallengeManager.Instance.SetRandomChallengesData(randomChallenges);
        }
    }

    private void ParsePiggyBanks(Dictionary<string, object> gameConfig)
    {
        List<object> piggyBanks = gameConfig["PiggyBanks"] as List<object>;
        PiggyBankManager.Instance.ParsePiggyBanks(piggyBanks);
    }

    private void ParseNotifications(Dictionary<string, object> gameConfig)
    {
        List<object> notifications = gameConfig["Notifications"] as List<object>;
        IncentiveManager.Instance.NotificationConfigs = NotificationConfig.ParseNotificationConfigs(notifications);
    }

    private void ParseCampaign(Dictionary<string, object> gameConfig)
    {
        Dictionary<string, object> campaign = gameConfig["Campaign"] as Dictionary<string, object>;
        // The Campaign section must contain Stages.
        StageManager.Instance.SetStages(Stage.ParseStages(campaign["Stages"] as List<object>));
    }

    private void ParseLobbyCarousel(Dictionary<string, object> gameConfig)
    {
        List<object> lobbyCarouselDefinitions = gameConfig["LobbyCarousel"] as List<object>;
        LobbyCarouselManager.Instance.ParseLobbyCarousel(lobbyCarouselDefinitions);
    }

    /// <summary>
    /// Rebuilds the static rounding and package tables from scratch. Credits always gets a rounding
    /// entry from BaseCreditsPerDollar and RoundCreditsFactor, both of which are required. Each
    /// additional currency name X looks for BaseXPerDollar and RoundXFactor and falls back to the
    /// credits values; for example, "Gems" reads BaseGemsPerDollar and RoundGemsFactor.
    /// </summary>
    private void ParsePackages(Dictionary<string, object> purchaseConfig)
    {
        PurchaseUtils.CurrencyRoundingData.Clear();
        PurchaseUtils.PackageDataObjects.Clear();

        List<object> additionalCurrencies = purchaseConfig.ContainsKey("AdditionalCurrencies") ? purchaseConfig["AdditionalCurrencies"] as List<object> : new List<object>();

        PurchaseUtils.RoundingData defaultRoundingData = new PurchaseUtils.RoundingData(Convert.ToSingle(purchaseConfig["BaseCreditsPerDollar"]), Convert.ToSingle(purchaseConfig["RoundCreditsFactor"]));
        PurchaseUtils.CurrencyRoundingData.Add("Credits", defaultRoundingData);

        foreach (object additionalCurrency in additionalCurrencies)
        {
            string additionalCurrencyString = additionalCurrency as string;
            if (additionalCurrencyString == null)
            {
                continue;
            }

            float baseCreditsPerDollar = purchaseConfig.ContainsKey("Base" + additionalCurrencyString + "PerDollar") ? Convert.ToSingle(purchaseConfig["Base" + additionalCurrencyString + "PerDollar"]) : defaultRoundingData.BaseCreditsPerDollar;
            float roundCreditsFactor = purchaseConfig.ContainsKey("Round" + additionalCurrencyString + "Factor") ? Convert.ToSingle(purchaseConfig["Round" + additionalCurrencyString + "Factor"]) : defaultRoundingData.RoundCreditsFactor;

            PurchaseUtils.CurrencyRoundingData.Add(additionalCurrencyString, new PurchaseUtils.RoundingData(baseCreditsPerDollar, roundCreditsFactor));
        }

        List<object> packages = purchaseConfig["Packages"] as List<object>;
        foreach (object package in packages)
        {
            Dictionary<string, object> packageData = package as Dictionary<string, object>;

            if (packageData == null)
            {
                continue;
            }

            // Packages without a string Name are skipped. InitPackages runs only after both tables
            // are filled.
            string name = packageData["Name"] as string;
            if (name == null)
            {
                continue;
            }

            PurchasePackageDataObject packageDataObject = new PurchasePackageDataObject(packageData);

            PurchaseUtils.PackageDataObjects.Add(name, packageDataObject);
        }

        PlatformConstants.PurchaseManager.InitPackages();
    }

    /// <summary>
    /// Adds a display set only when the page key exists; a value that is not a list still adds an
    /// empty set. Each entry needs Name, with Priority defaulting to 0 and Conditions to an empty
    /// list.
    /// </summary>
    private void ParseDisplaySet(Dictionary<string, object> purchaseConfig, string pageName)
    {
        if (purchaseConfig.ContainsKey(pageName))
        {
            List<object> displaySet = purchaseConfig[pageName] as List<object>;
            List<DisplayPackage> displayPackages = new List<DisplayPackage>();
            if (displaySet != null)
            {
                foreach (object displayPackage in displaySet)
                {
                    var data = displayPackage as Dictionary<string, object>;
                    string name = data["Name"] as string;
                    int priority = data.ContainsKey("Priority") ? Convert.ToInt32(data["Priority"]) : 0;
                    List<Condition> conditions = data.ContainsKey("Conditions") ? Condition.ParseConditions(data["Conditions"] as List<object>, String.Empty) : new List<Condition>();

                    displayPackages.Add(new DisplayPackage(name, priority, conditions));
                }
            }

            PlatformConstants.PurchaseManager.AddPageDisplaySet(pageName, new PackageDisplaySet(displayPackages));
        }
    }

    /// <summary>
    /// Reads ExperimentOverrides and MaxFtueSpins, so the result reflects whatever the last
    /// populate stored. The user's experiments are reset to an empty dictionary and then filled
    /// from the overrides before any variant is chosen.
    /// </summary>
    public void UpdateGameFromConfig()
    {
        UserManager.Instance.Experiments = new Dictionary<string, ExperimentData>();
        UserManager.Instance.SetExperimentValues(ExperimentOverrides);

        var gameConfig = GameConfig.Instance;
        gameConfig.SetExperimentValues(new Dictionary<string, int>
            {
                { "E3", UserManager.Instance.GetExperiment("E3") },
                { "ProgressiveEconomy", UserManager.Instance.GetExperiment("ProgressiveEconomy") },
                { "Bets", UserManager.Instance.GetExperiment("Bets") },
            });

        // A JPF value of 0 leaves the four variant sets untouched; any other value selects that
        // variant in all four.
        var jpf = UserManager.Instance.GetExperiment("JPF");
        if (jpf != 0)
        {
            gameConfig.LevelVariants.SetVariant(jpf);
            gameConfig.MachineLevelVariants.SetVariant(jpf);
            gameConfig.WheelRewardPayoutVariants.SetVariant(jpf);
            gameConfig.WheelFTUEVariants.SetVariant(jpf);
        }
        
        gameConfig.MaxFtueSeedsSpins = MaxFtueSpins;

        var hrAchievementsBal = UserManager.Instance.GetExperiment("HRAchievementBalance");
        if (hrAchievementsBal != 0)
        {
            gameConfig.AchievementVariants.SetVariant(hrAchievementsBal);
            gameConfig.AchievementGroupRewardVariants.SetVariant(hrAchievementsBal);
        }

        Util.SetBundleExperiments(UserManager.Instance.User.LastBundleConfig);

        // These run after JPF, so a Levels or WheelRewardPayouts experiment overrides the variant
        // that JPF chose for those two sets.
        if(UserManager.Instance.HasExperiment("Levels"))
        {
            gameConfig.LevelVariants.SetVariant(UserManager.Instance.GetExperiment("Levels"));
        }
        if(UserManager.Instance.HasExperiment("WheelRewardPayouts"))
        {
            gameConfig.WheelRewardPayoutVariants.SetVariant(UserManager.Instance.GetExperiment("WheelRewardPayouts"));
        }
        if (UserManager.Instance.HasExperiment("GameConfig"))
        {
            gameConfig.ManagedGameConfigVariants.SetVariant(UserManager.Instance.GetExperiment("GameConfig"));
        }

        // HypeTest runs after GameConfig and sets the same variant set, so HypeTest wins when both
        // experiments exist.
        if (UserManager.Instance.HasExperiment("HypeTest"))
        {
            gameConfig.ManagedGameConfigVariants.SetVariant(UserManager.Instance.GetExperiment("HypeTest"));
        }

        // A zero or negative multiplier is reset to 1.
        if (UserManager.Instance.User.BetMultiplier <= 0)
        {
            UserManager.Instance.User.BetMultiplier = 1;
        }
        
        // Run last so that the level update and the config-derived user data see every variant set
        // above.
        UserManager.Instance.User.UpdateLevel();
        UserManager.Instance.UpdateUserWithConfigData();
    }
}
