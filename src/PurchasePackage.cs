/*
 * Describes a purchasable package: its name, platform id, prices and the modules that grant its
 * contents. Instance methods forward grant queries to the module list, apply the grant, and log
 * success or failure. Success also stores a purchased_ flag and date on the user. The static
 * helpers read that flag and date to check past purchases and cooldowns.
 */
using System;
using System.Collections.Generic;

public class PurchasePackage
{
    public const string PurchasedFlagPrefix = "purchased_";

    public enum PackageModifier
    {
        None,
        Sale,
        SpecialOffer
    }

    public string Name { get; protected set; }
    public string PlatformId { get; protected set; }
    public PackageModifier Modifier { get; protected set; }
    public int OriginalPrice { get; protected set; }
    public int Price { get; protected set; }
    /// <summary>
    /// Dividing by 100 means a Price of 499 gives 4.99.
    /// </summary>
    public decimal PriceInDollars { get { return (decimal)Price / 100; } }

    protected PackageModuleList m_packageModules;

    public PurchasePackage(string name, string platformId, int price, int originalPrice, PackageModuleList modules, PackageModifier modifer)
    {
        Name = name;
        PlatformId = platformId;
        Price = price;
        OriginalPrice = originalPrice;
        m_packageModules = modules;

        Modifier = modifer;
    }

    public double GetGrantValue(string resourceName)
    {
        return m_packageModules.GetGrantValue(resourceName);
    }

    public void Grant()
    {
        m_packageModules.Grant();
        // Saves right after the modules grant, so the granted resources are persisted.
        UserManager.Instance.Save(true);
    }

    public void LogSuccess(string source, string detail)
    {
        UnityEngine.Debug.Log("Successfully purchased package: " + Name + " (" + PlatformId + ")");
        // The flag and its date share one key, which HasPurchased and TimeSincePurchase read back.
        string purchaseFlag = PurchasedFlagPrefix + Name;
        UserManager.Instance.User.SetFlag(purchaseFlag);
        UserManager.Instance.User.SetDate(purchaseFlag, DateTime.UtcNow);
        UserManager.Instance.UpdateTrackedPurchasePackages(Name);
        UserManager.Instance.Save(true);

        double credits = m_packageModules.GetGrantValue("Credits");

        StatsManager.Instance.TrackPurchase(credits, Price, source, detail);

        Dictionary<string, object> baseStatEvents = new Dictionary<string, object>{
            { "packageID", PlatformId },
            { "price", Price.ToString() },
            { "source", source },
            { "detail", detail },
            { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() }
        };
        Dictionary<string, object> statEvents = m_packageModules.SendStats();
        foreach (KeyValuePair<string, object> kvp in statEvents)
        {
            // On a clashing key, the base value stays and only an error is logged.
            if (!baseStatEvents.ContainsKey(kvp.Key))
            {
                baseStatEvents.Add(kvp.Key, kvp.Value);
            }
            else
            {
                UnityEngine.Debug.LogError("Attempted to replace existing stat (key: " + kvp.Key + ", value: " + baseStatEvents[kvp.Key] + ") with new value: " + kvp.Value);
            }
        }
        
        StatsManager.Instance.LogEvent("buyPagePurchaseSuccess", baseStatEvents);
    }

    public void LogFailure(string source, string detail, string message)
    {
        UnityEngine.Debug.Log("Failed purchase of package: " + Name + " (" + PlatformId + ") because: " + message);
        StatsManager.Instance.LogEvent("buyPagePurchaseFailure", new Dictionary<string, object> {
            { "packageID", PlatformId },
            { "message", message },
            { "price", Price.ToString() },
            { "source", source },
            { "detail", detail },
            { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() }
        });
    }

    public static bool HasPurchased(string packageName)
    {
        return UserManager.Instance.User.HasFlag(PurchasedFlagPrefix + packageName);
    }

    /// <summary>
    /// Returns true when the package was never bought or has no stored date. Otherwise it compares
    /// elapsed hours: with a 24-hour cooldown, a purchase 30 hours ago returns true.
    /// </summary>
    public static bool TimeSincePurchase(string packageName, float cooldownInHours)
    {
        string packageFlag = PurchasedFlagPrefix + packageName;
        if (!UserManager.Instance.User.HasFlag(packageFlag))
        {
            return true;
        }

        System.DateTime? purchaseTime = UserManager.Instance.User.GetDate(packageFlag);
        if (!purchaseTime.HasValue)
        {
            return true;
        }

        return (DateTime.UtcNow - purchaseTime.Value).TotalHours >= cooldownInHours;
    }
    
    /// <summary>
    /// A never-bought package is registered for tracking and passes at once. After that, the
    /// tracked count must reach purchasesToDelay.
    /// </summary>
    public static bool PurchasesSincePurchase(string packageName, int purchasesToDelay)
    {
        if (!UserManager.Instance.User.HasFlag(PurchasedFlagPrefix + packageName))
        {
            UserManager.Instance.RegisterTrackedPurchase(packageName);
            return true;
        }

        int purchasesSincePackage = UserManager.Instance.PurchasesSincePurchase(packageName);

        return purchasesSincePackage >= purchasesToDelay;
    }
    
    public List<Engine.Resource> CalculateAllResourcesGranted()
    {
        return m_packageModules.CalculateResourceGrants();
    }
}
