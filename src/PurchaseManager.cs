/*
 * Fronts the payment platform and keeps the purchase settings shared across the game. It builds
 * PurchaseAttempt objects and hands them to the Google payment platform, initializing package ids
 * first if needed. It remembers the last purchased package in the user's saved strings. It serves
 * package lists per page from display sets registered through AddPageDisplaySet. It also runs
 * purchase protection as a small state machine. StartPurchaseProtection opens a window, each
 * PurchaseProtectedSpin counts a spin, and ShowPurchaseProtection grants a dialog when
 * IsPurchaseProtected allows it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PurchaseManager
{
    private static readonly string LAST_PURCHASED_PACKAGE_KEY = "LastPurchasedPackage";

    public Assets.Payments.PaymentPlatform PaymentPlatform { get; private set; }
    public PurchasePackage LastPurchasedPackage
    {
        get
        {
            // Lazily rebuilds the package from the saved name on first read. Names containing
            // "auto_" (any case) are never restored.
            if (m_lastPurchasedPackage == null 
                && UserManager.Instance.User.HasString(LAST_PURCHASED_PACKAGE_KEY)
                && !UserManager.Instance.User.GetString(LAST_PURCHASED_PACKAGE_KEY).ToLower().Contains("auto_"))
            {
                m_lastPurchasedPackage = PurchasePackageFactory.BuildPackage(UserManager.Instance.User.GetString(LAST_PURCHASED_PACKAGE_KEY), true);
            }
            return m_lastPurchasedPackage;
        }
        set
        {
            // Value must be non-null because its Name is read. Names containing "auto_" or
            // "scratcher" (any case) are neither cached nor saved, so the previous value remains.
            if (!value.Name.ToLower().Contains("auto_") && !value.Name.ToLower().Contains("scratcher"))
            {
                m_lastPurchasedPackage = value;
                UserManager.Instance.User.SetString(LAST_PURCHASED_PACKAGE_KEY, value.Name);
            }
        }
    }
    public PurchasePackage LastCancelledPackage { get; set; }

    private Dictionary<string, PackageDisplaySet> m_pageConfigs = new Dictionary<string, PackageDisplaySet>();

    public PurchaseProtectionData PurchaseProtection = new PurchaseProtectionData();
    private PurchasePackage m_lastPurchasedPackage;

    public PurchaseManager()
    {
        PaymentPlatform = new Assets.Payments.GooglePaymentPlatform();
    }

    public void StartPurchaseProtection()
    {
        PurchaseProtection.PurchaseProtectionActive = true;
        PurchaseProtection.PurchaseProtectedSpins = 0;
    }

    public void EndPurchaseProtection()
    {
        PurchaseProtection.PurchaseProtectionActive = false;
        StatsManager.Instance.LogEvent("PurchaseProtectionEnd", 
            new Dictionary<string, object>{{"Spins", PurchaseProtection.PurchaseProtectedSpins}}, false, 0L, false, 0d);
    }

    public void PurchaseProtectedSpin()
    {
        // Spins are counted only while protection is active with a positive amount. With a max of
        // 10, the 11th counted spin ends protection.
        if (PurchaseProtection.PurchaseProtectionActive && PurchaseProtection.PurchaseProtectionAmount > 0)
        {
            PurchaseProtection.PurchaseProtectedSpins++;
            if (PurchaseProtection.PurchaseProtectedSpins > PurchaseProtection.PurchaseProtectionMaxSpins)
            {
                EndPurchaseProtection();
            }
        }
    }

    public bool IsPurchaseProtected()
    {
        // All five conditions must hold. With MinSpins 3 and MaxSpins 10, spins 3 through 10
        // qualify, provided credits and prior grants stay below their caps.
        return PurchaseProtection.PurchaseProtectionActive &&
               PurchaseProtection.PurchaseProtectedSpins >= PurchaseProtection.PurchaseProtectionMinSpins &&
               PurchaseProtection.PurchaseProtectedSpins <= PurchaseProtection.PurchaseProtectionMaxSpins &&
               UserManager.Instance.User.Credits < PurchaseProtection.PurchaseProtectionMaxBank &&
               UserManager.Instance.User.GetResource("PurchaseProtectionGrants").Count < PurchaseProtection.PurchaseProtectionMaxGrants;
    }

    public void ShowPurchaseProtection(Assets.SlotMachineLogic.DialogManager dialogmanager)
    {
        if (IsPurchaseProtected())
        {
            // Ending protection and incrementing the grant count before queuing the dialog means a
            // later call fails IsPurchaseProtected until a new window starts.
            EndPurchaseProtection();
            UserManager.Instance.User.GetResource("PurchaseProtectionGrants").Count++;
            
            PurchaseProtectionDialog dialog = dialogmanager.CreateDialog<PurchaseProtectionDialog>("PurchaseProtectionDialog", "DialogPrefabs/");
            dialog.Init();
            dialogmanager.Queue(dialog, false);
        }
    }

    public void DoGameStartActions()
    {
        PaymentPlatform.DoGameStartActions();
    }

    public PurchasePackage GetPackageByPlatformId(string platformId)
    {
        PurchasePackageDataObject package = PurchaseUtils.PackageDataObjects.Values.FirstOrDefault((p) => p.PlatformId == platformId);
        // Returns null when no data object has this platform id. Otherwise the match's name is
        // rebuilt into a fresh package.
        return package == null ? null : GetPackageByName(package.Name);
    }

    public PurchasePackage GetPackageByName(string packageName)
    {
        return PurchasePackageFactory.BuildPackage(packageName, true);
    }

    public List<PurchasePackage> GetPackagesForPage(string pageName)
    {
        // Forwards -1 as the expected count.
        return GetPackagesForPage(pageName, -1);
    }

    public List<PurchasePackage> GetPackagesForPage(string pageName, int expected)
    {
        // Unknown pages log an error and return an empty list rather than throwing.
        if (!m_pageConfigs.ContainsKey(pageName))
        {
            Debug.LogError("Could not find page in page config!");
            return new List<PurchasePackage>();
        }

        List<DisplayPackage> validPackages = m_pageConfigs[pageName].GetValidPackages(expected, LastPurchasedPackage != null ? LastPurchasedPackage.Name : string.Empty);
        return validPackages.Select((p) =>
        {
            return PurchasePackageFactory.BuildPackage(p.PackageName, true);
        }).ToList();
    }

    public void InitPackages()
    {
        // Grouping by PlatformId passes each id once. Data objects with ids A, A and B produce [A,
        // B].
        PaymentPlatform.InitPackages(PurchaseUtils.PackageDataObjects.Values
            .GroupBy((p) => p.PlatformId)
            .Select((grp) => grp.First().PlatformId)
            .ToArray());
    }

    public void RetryInitPackages()
    {
        PaymentPlatform.InitPackages(PurchaseUtils.PackageDataObjects.Values
            .GroupBy((p) => p.PlatformId)
            .Select((grp) => grp.First().PlatformId)
            .ToArray());
    }

    /// <summary>
    /// Logs the click, builds an attempt and hands it to the platform. It then returns the attempt
    /// at once, so callers must poll its State, as TryPurchase does.
    /// </summary>
    public PurchaseAttempt Purchase(PurchasePackage package, string source, string detail = "")
    {
        StatsManager.Instance.LogEvent("buyPageClickPackage", new Dictionary<string, object> {
            { "source", source },
            { "detail", detail },
            { "packageID", package.PlatformId },
            {"credits", (int)package.GetGrantValue("Credits")},
            { "price", package.Price.ToString() },
            { "playerLevel", UserManager.Instance.User.Level.LevelNum.ToString() }
        }, false, 0L, true, 0d);

        PurchaseAttempt attempt = new PurchaseAttempt
        {
            Package = package,
            Source = source,
            Detail = detail
        };

        // If the platform has not initialized, package ids are re-sent to it just before the
        // purchase call.
        if (!PaymentPlatform.DidInit)
        {
            Debug.Log("Packages not initialized! Reinitializing.");
            RetryInitPackages();
        }

        PaymentPlatform.Purchase(attempt);

        return attempt;
    }

    public void ResetPageDisplaySet()
    {
        // Replaces the whole map, so every page must be added again through AddPageDisplaySet.
        m_pageConfigs = new Dictionary<string, PackageDisplaySet>();
    }

    public void AddPageDisplaySet(string pageName, PackageDisplaySet packageDisplaySet)
    {
        m_pageConfigs[pageName] = packageDisplaySet;
    }

    public void ToggleBadReceipt()
    {
        PaymentPlatform.forceBadReceiptDebugFlag = !PaymentPlatform.forceBadReceiptDebugFlag;
    }
}
