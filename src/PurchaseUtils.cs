/*
 * Holds the registered package data and per-currency rounding data, and does the price arithmetic
 * shared by package building. Prices are integers in hundredths of a dollar and are converted to
 * dollars before being multiplied by a currency's credits-per-dollar rate or by VIP points per
 * dollar.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class PurchaseUtils
{
    /// <summary>
    /// A currency missing from this table gives a computed quantity of 0, and its grants are left
    /// unrounded.
    /// </summary>
    public static readonly Dictionary<string, RoundingData> CurrencyRoundingData = new Dictionary<string, RoundingData>();

    public static readonly Dictionary<string, PurchasePackageDataObject> PackageDataObjects = new Dictionary<string, PurchasePackageDataObject>(); 

    public static int ScaleVIP(int price)
    {
        VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
        // The price is rounded to whole dollars before scaling, with midpoints going to the even
        // dollar: 499 becomes 5 dollars, while 250 becomes 2.
        return (int)Math.Round(price / 100.0f) * vipConfig.PointsEarnedPerDollar;
    }

    public static int CalculateOriginalPrice(string currencyName, float credits)
    {
        // The currency must be in CurrencyRoundingData, since the indexer throws otherwise.
        // Credits are converted to whole dollars less one cent, expressed in hundredths.
        return (int)((Mathf.Round(credits / CurrencyRoundingData[currencyName].BaseCreditsPerDollar) - 0.01f) * 100f);
    }

    public static int CalculateOriginalPrice(int price, float discount)
    {
        return (int)((Mathf.Round(price / 100f * (1f + discount)) - 0.01f) * 100f);
    }

    public static float CalculateCurrencyQuantity(string currency, float price, float baseScaleFactor, bool addVipScaling)
    {
        if (!CurrencyRoundingData.ContainsKey(currency))
        {
            return 0;
        }
            
        
        float baseCredits = CurrencyRoundingData[currency].BaseCreditsPerDollar * (price / 100f) * (1 + baseScaleFactor);
        if (!addVipScaling)
        {
            return baseCredits;
        }

        VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
        VIPTier myVIP = vipConfig.Tiers[VIPUserEx.CalculateVIPTier(UserManager.Instance.User, vipConfig.Tiers)];

        return baseCredits * (1 + myVIP.CreditBonusPercent);
    }

    public static float RoundCurrencyGrant(string currency, float grantAmount)
    {
        if (!CurrencyRoundingData.ContainsKey(currency))
        {
            return grantAmount;
        }
        
        RoundingData data = CurrencyRoundingData[currency];
        // There are three bands, using rounding factor F. Above 500F the ceiling is rounded to a
        // multiple of 5F, above 5F to a multiple of F, and otherwise to a whole number. With F
        // equal to 10, 6001 gives 6000, 123.4 gives 120, and 43.6 gives 44.
        if (grantAmount > 500 * data.RoundCreditsFactor)
        {
            return Mathf.Round(Mathf.Ceil(grantAmount) / (5 * data.RoundCreditsFactor)) *
                   (5 * data.RoundCreditsFactor);
        }
        if (grantAmount > 5 * data.RoundCreditsFactor)
        {
            return Mathf.Round(Mathf.Ceil(grantAmount) / data.RoundCreditsFactor) *
                   data.RoundCreditsFactor;
        }

        return Mathf.Round(grantAmount);
    }

    public static string SimplePriceFormat(float packageCost, bool showCents = true)
    {
        if (showCents)
        {
            // A cost of 499 shows as "$4.99"; without cents, it is rounded to "$5".
            return "$" + string.Format("{0:0.00}", packageCost / 100f);
        }
        
        float cost = Mathf.Round(packageCost / 100f);
        return "$" + cost;
    }

    public struct RoundingData
    {
        /// <summary>
        /// Chaining to this() zero-initializes the struct so its auto-properties can be set in the
        /// constructor.
        /// </summary>
        public RoundingData(float baseCreditsPerDollar, float roundCreditsFactor) : this()
        {
            BaseCreditsPerDollar = baseCreditsPerDollar;
            RoundCreditsFactor = roundCreditsFactor;
        }


        public float BaseCreditsPerDollar { get; private set; }
        public float RoundCreditsFactor { get; private set; }
    }




}
