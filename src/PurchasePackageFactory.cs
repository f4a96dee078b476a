/*
 * Builds runtime PurchasePackage objects in three ways: from the parsed data objects registered in
 * PurchaseUtils.PackageDataObjects, from the last purchased or cancelled package for names
 * containing "auto_", or from a list of leftover resource grants. BuildSwitch turns data objects
 * into modules by mapping each data object's runtime type to a builder. The shared BuildPackage
 * overload then adds VIP points, appends resource grants from the active sale and last active
 * offer, and works out the original price from the modifier. Currency amounts are computed at
 * build time from the current VIP tier and the active sale or offer, so building the same package
 * later can give different grants.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class PurchasePackageFactory
{
    public static PurchasePackage BuildPackage(string name, bool addVIPPoints = true)
    {
        if (string.IsNullOrEmpty(name))
        {
            return null;
        }

        // Any name containing "auto_", in any case, goes to generation, not only exact matches. So
        // "x_auto_y" reaches GeneratePackage and is logged there as unknown.
        if (name.ToLower().Contains("auto_"))
        {
            return GeneratePackage(name, addVIPPoints);
        }

        // Named packages must already be registered in PurchaseUtils.PackageDataObjects. This
        // lookup is case-sensitive, unlike the auto_ check.
        return PurchaseUtils.PackageDataObjects.ContainsKey(name)
            ? BuildPackage(PurchaseUtils.PackageDataObjects[name], addVIPPoints)
            : null;
    }



    private static PurchasePackage GeneratePackage(string name, bool addVIPPoints = true)
    {
        switch (name.ToLower())
        {
            case "auto_twiceasnice":
                return BuildTwiceAsNicePackage(name, addVIPPoints);
            case "auto_deluxeabandonment":
                return BuildDeluxeAbandonmentPackage(name, addVIPPoints);
            default:
                UnityEngine.Debug.LogError("Unknown generated package name: " + name);
                return null;
        }
    }

    private static PurchasePackage BuildTwiceAsNicePackage(string name, bool addVIPPoints = true)
    {
        // Copies the platform id and price from the last purchase and grants its credits again,
        // boosted by the active special offer. For example, 1000 credits with PercentageDiscount
        // 0.5 gives a grant of 1500 with base 1000. With no active offer, both stay 1000.
        var lastPurchase = PlatformConstants.PurchaseManager.LastPurchasedPackage;

        if (lastPurchase == null) //Should never happen.
        {
            return null;
        }

        var platformId = lastPurchase.PlatformId;
        var price = lastPurchase.Price;
        float baseCreditValue = (float)lastPurchase.GetGrantValue("Credits");
        IPackageModule specialOfferGrant =  SpecialOfferScaling("Credits", baseCreditValue, baseCreditValue);

        // Passing SpecialOffer makes the shared overload derive an original price from the last
        // active offer.
        return BuildPackage(name, platformId, price, new List<IPackageModule>{specialOfferGrant}, addVIPPoints, PurchasePackage.PackageModifier.SpecialOffer);
    }

    private static PurchasePackage BuildDeluxeAbandonmentPackage(string name, bool addVIPPoints = true)
    {
        // Same as the twice-as-nice build, but starting from the last cancelled package.
        var lastCancel = PlatformConstants.PurchaseManager.LastCancelledPackage;

        if (lastCancel == null) //Should never happen.
        {
            return null;
        }

        var platformId = lastCancel.PlatformId;
        var price = lastCancel.Price;
        float baseCreditValue = (float)lastCancel.GetGrantValue("Credits");
        IPackageModule specialOfferGrant = SpecialOfferScaling("Credits", baseCreditValue, baseCreditValue);

        return BuildPackage(name, platformId, price, new List<IPackageModule> {specialOfferGrant}, addVIPPoints, PurchasePackage.PackageModifier.SpecialOffer);
    }

    /// <summary>
    /// Rebuilds a package from flat resource grants. Each Credits entry becomes a currency module
    /// with total and base both equal to its count, VIPPoints and PiggyBank get their own modules,
    /// and all other resources are pooled into one ResourceModule. It bypasses the shared
    /// BuildPackage overload, so no VIP points are added, no sale or offer grants are appended, the
    /// fractional part of price is dropped, and the original price equals the price.
    /// </summary>
    public static PurchasePackage BuildLeftOverPackage(string name, string platformId, float price, List<Engine.Resource> resourceGrants)
    {
        List<Engine.Resource> resources = new List<Engine.Resource>();
        List<IPackageModule> modules = new List<IPackageModule>();
        
        foreach (var item in resourceGrants)
        {
            switch (item.Name)
            {
                case "Credits":
                    modules.Add(new CurrencyModule("Credits", (float)item.Count, (float)item.Count));
                    break;
                case "VIPPoints":
                    modules.Add(new VIPModule((int)item.Count));
                    break;
                case "PiggyBank":
                    modules.Add(new PiggyBankModule());
                    break;
                default:
                    resources.Add(item);
                    break;
            }
        }

        if (resources.Count > 0)
        {
            modules.Add(new ResourceModule(resources));
        }

        return new PurchasePackage(name, platformId, (int)price, (int)price, new PackageModuleList(modules), PurchasePackage.PackageModifier.None);
    }


    /// <summary>
    /// Dispatch is by exact runtime type, so a subclass of a listed data object has no entry;
    /// BuildPackage logs and skips it. Only the three scaling currency builders use the package
    /// data, and only for its price.
    /// </summary>
    private static readonly Dictionary<Type, Func<IModuleDataObject, PurchasePackageDataObject, IPackageModule>> BuildSwitch =
        new Dictionary<Type, Func<IModuleDataObject, PurchasePackageDataObject, IPackageModule>>()
        {
            {typeof (ScalingCurrencyDataObject), (data, packageData) => Build((ScalingCurrencyDataObject) data, packageData)},
            {typeof (SaleCurrencyDataObject), (data, packageData) => Build((SaleCurrencyDataObject) data, packageData)},
            {typeof (SpecialOfferCurrencyDataObject), (data, packageData) => Build((SpecialOfferCurrencyDataObject) data, packageData)},
            {typeof (FixedCurrencyDataObject), (data, packageData) => Build((FixedCurrencyDataObject) data)},
            {typeof (ResourceDataObject), (data, packageData) => Build((ResourceDataObject) data)},
            {typeof (PiggyBankDataObject), (data, packageData) => Build((PiggyBankDataObject) data)},
            {typeof (ScratcherDataObject), (data, packageData) => Build((ScratcherDataObject) data)},
            {typeof (VIPPointDataObject), (data, packageData) => Build((VIPPointDataObject) data)}
        };

    public static PurchasePackage BuildPackage(PurchasePackageDataObject data, bool addVIPPoints = true)
    {
        List<IPackageModule> modules = new List<IPackageModule>();

        //Build the defined modules.
        foreach (var m in data.Modules)
        {
            var moduleType = m.GetType();
            if (!BuildSwitch.ContainsKey(moduleType))
            {
                UnityEngine.Debug.LogError("Unkown package module type: " + moduleType);
                continue;
            }

            modules.Add(BuildSwitch[moduleType](m, data));
        }

        return BuildPackage(data.Name, data.PlatformId, data.Price, modules, addVIPPoints, data.Modifier);
    }

    public static PurchasePackage BuildPackage(string name, string platformId, int price, List<IPackageModule> modules, bool addVIPPoints = true, PurchasePackage.PackageModifier modifier = PurchasePackage.PackageModifier.None)
    {
        // An automatic VIP grant based on price is added only when no VIPModule is present. So an
        // explicit VIPPoints module replaces it rather than adding to it. The caller's list is
        // changed in place.
        if (addVIPPoints)
        {
            if (!modules.Exists(m => m is VIPModule))
            {
                modules.Add(new VIPModule(PurchaseUtils.ScaleVIP(price)));
            }
        }

        // Resource grant modules from the active sale and the last active offer are added to every
        // package built through this overload, whatever its modifier.
        var resourceGrants = new List<IModuleDataObject>();
        if (SaleManager.Instance.ActiveSale != null)
        {
            resourceGrants.AddRange(SaleManager.Instance.ActiveSale.ResourceGrantModules);
        }
        if (SpecialOfferManager.Instance.LastActiveOffer != null)
        {
            resourceGrants.AddRange(SpecialOfferManager.Instance.LastActiveOffer.ResourceGrantModules);
        }


        foreach (var g in resourceGrants)
        {
            modules.Add(Build(g as ResourceDataObject));
        }

        PackageModuleList moduleList = new PackageModuleList(modules);

        // The original price equals the price unless the modifier is Sale or SpecialOffer and the
        // matching sale or offer is active. In that case the price is scaled up by the discount
        // and snapped to a whole dollar less one cent. For example, 499 with 0.5 gives 7.485,
        // which rounds to 7, becomes 6.99 dollars, and is cast to an int just below 700.
        int originalPrice = price;
        switch (modifier)
        {
            case PurchasePackage.PackageModifier.Sale:
                if (SaleManager.Instance.ActiveSale != null)
                {
                    originalPrice = PurchaseUtils.CalculateOriginalPrice(price, SaleManager.Instance.ActiveSale.PercentageDiscount);
                }
                break;
            case PurchasePackage.PackageModifier.SpecialOffer:
                if (SpecialOfferManager.Instance.LastActiveOffer != null)
                {
                    originalPrice = PurchaseUtils.CalculateOriginalPrice(price, SpecialOfferManager.Instance.LastActiveOffer.PercentageDiscount);
                }
                break;
        }


        return new PurchasePackage(name, platformId, price, originalPrice, moduleList, modifier);
    }
     
    //Builder methods

    private static IPackageModule Build(ScalingCurrencyDataObject module, PurchasePackageDataObject packageData)
    {
        // The base grant always leaves VIP out, and the total includes it when asked. With 1000
        // credits per dollar, price 499 and scale factor 0.2, the base is 5988, and a 10% VIP
        // bonus makes the total 6586.8.
        float baseGrant = PurchaseUtils.CalculateCurrencyQuantity(module.Currency, packageData.Price, module.BaseScaleFactor, false);
        float totalGrant = PurchaseUtils.CalculateCurrencyQuantity(module.Currency, packageData.Price, module.BaseScaleFactor, module.IncludeVIP);
        return new CurrencyModule(module.Currency, totalGrant, baseGrant);
    }

    private static IPackageModule Build(SaleCurrencyDataObject module, PurchasePackageDataObject packageData)
    {
        float baseGrant = PurchaseUtils.CalculateCurrencyQuantity(module.Currency, packageData.Price, module.BaseScaleFactor, false);
        // VIP scaling applies when the module asks for it or the active sale adds to VIP. An
        // active sale then raises only the total by its PercentageDiscount, so a total of 5988
        // with a 0.25 discount becomes 7485 while the base is unchanged.
        float totalGrant = PurchaseUtils.CalculateCurrencyQuantity(module.Currency, packageData.Price, module.BaseScaleFactor, module.IncludeVIP || (SaleManager.Instance.ActiveSale != null && SaleManager.Instance.ActiveSale.AddsToVIP));
        if (SaleManager.Instance.ActiveSale != null)
        {
            totalGrant *= 1f + SaleManager.Instance.ActiveSale.PercentageDiscount;
        }
        return new CurrencyModule(module.Currency, totalGrant, baseGrant);
    }

    private static IPackageModule Build(SpecialOfferCurrencyDataObject module, PurchasePackageDataObject packageData)
    {
        float baseGrant = PurchaseUtils.CalculateCurrencyQuantity(module.Currency, packageData.Price, module.BaseScaleFactor, false);
        float totalGrant = PurchaseUtils.CalculateCurrencyQuantity(module.Currency, packageData.Price, module.BaseScaleFactor, module.IncludeVIP);
        return SpecialOfferScaling(module.Currency, totalGrant, baseGrant);
    }

    /// <summary>
    /// Raises only the granted amount by the last active offer's PercentageDiscount; the base value
    /// passes through unchanged. With no active offer, the amount is unchanged as well.
    /// </summary>
    private static IPackageModule SpecialOfferScaling(string currency, float amount, float baseValue)
    {
        if (SpecialOfferManager.Instance.LastActiveOffer != null)
        {
            amount *= 1f + SpecialOfferManager.Instance.LastActiveOffer.PercentageDiscount;
        }
        return new CurrencyModule(currency, amount, baseValue);
    }

    private static IPackageModule Build(FixedCurrencyDataObject module)
    {
        // A fixed amount ignores price. IncludeVIP multiplies it by the user's tier credit bonus,
        // and the unscaled Amount is kept as the base.
        float amount = module.Amount;
        if (module.IncludeVIP)
        {
            VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
            VIPTier myVIP = vipConfig.Tiers[VIPUserEx.CalculateVIPTier(UserManager.Instance.User, vipConfig.Tiers)];
            amount *= 1 + myVIP.CreditBonusPercent;
        }
        return new CurrencyModule(module.Currency, amount, module.Amount);
    }

    private static IPackageModule Build(ResourceDataObject module)
    {
        return new ResourceModule(module.Resources);
    }

    private static IPackageModule Build(PiggyBankDataObject module)
    {
        return new PiggyBankModule();
    }

    private static IPackageModule Build(ScratcherDataObject module)
    {
        return new ScratcherModule(module);
    }

    private static IPackageModule Build(VIPPointDataObject module)
    {
        // The float amount is truncated, so 12.9 points become 12.
        return new VIPModule((int)module.Amount);
    }
}
