/*
 * Keeps the registered sales sorted by priority and decides which one is active for the current
 * user. Eligibility checks conditions, the VIP tier's discount floor and a per-sale timer stored
 * in the user's SaleTimestamps. Checking a sale can start or restart that timer and save the user,
 * so ActiveSale, FormatRemainingTime and CalculateTimeRemaining all carry that side effect.
 */
using System;
using System.Collections.Generic;

public class SaleManager {
    protected static SaleManager instance = null;

    /// <summary>
    /// When set, this sale is returned by ActiveSale without any eligibility check.
    /// </summary>
    public Sale InterventionSale = null;

    public SaleManager() {
        Sales = new List<Sale>();
    }

    public static SaleManager Instance {
        get {
            return instance ?? (instance = new SaleManager());
        }
    }

    public List<Sale> Sales { get; private set; }

    public void ResetSales() {
        Sales = new List<Sale>();
    }

    public void AddSale(Sale sale) {
        Sales.Add(sale);

        // SORT THE LIST MAKE THE LOWEST PRIORITY SALES SHOW FIRST
        if (Sales.Count > 1) {
            Sales.Sort((Sale s1, Sale s2) => (s1.Priority - s2.Priority));
        }
    }

    public Sale ActiveSale {
        get {
            if (InterventionSale != null) {
                return InterventionSale;
            }

            foreach (Sale s in Sales) {
                if (IsEligible(s)) {
                    return s;
                }
            }

            return null;
        }
    }

    public string FormatRemainingTime(Sale sale) {
        if (IsEligible(sale) == false) {
            return "N/A";
        }

        TimeSpan timeLeft = CalculateTimeRemaining(sale);
        // A sale with zero Duration ends up here, since its expiry equals its start time.
        if (timeLeft.TotalSeconds <= 0) {
            return string.Empty;
        }
        // With more than one hour left the result shows hours, such as "2:05:03"; otherwise it
        // shows minutes and seconds, such as "45:07". Exactly one hour left therefore shows
        // "60:00".
        return timeLeft.TotalHours > 1 ?
            string.Format("{0}:{1:00}:{2:00}", (int)Math.Floor(timeLeft.TotalHours), timeLeft.Minutes, timeLeft.Seconds) :
            string.Format("{0:00}:{1:00}", (int)Math.Floor(timeLeft.TotalMinutes), timeLeft.Seconds);
    }

    public TimeSpan CalculateTimeRemaining(Sale sale) {
        if (IsEligible(sale) == false) {
            return TimeSpan.Zero;
        }

        DateTime expirationDate = UserManager.Instance.User.SaleTimestamps[sale.Key] + sale.Duration;
        return expirationDate - DateTime.UtcNow;
    }

    public bool HasSeen(Sale sale) {
        return UserManager.Instance.User.SaleTimestamps.ContainsKey(sale.Key);
    }

    // ! Manipulates User.SaleTimestamps if eligible sale is found
    public bool IsEligible(Sale sale) {
        if (UserManager.Instance.User == null) {
            return false;
        }

        if (Condition.AreConditionsValid(sale.Conditions) == false) {
            return false;
        }

        int currentVIPTier = VIPUserEx.CalculateVIPTier(UserManager.Instance.User);
        VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
        // A tier beyond the configured list falls back to tier 0.
        if (currentVIPTier >= vipConfig.Tiers.Length) {
            currentVIPTier = 0;
        }
        VIPTier tier = vipConfig.Tiers[currentVIPTier];

        // A sale must discount at least as much as the tier's credit bonus, unless it adds to VIP.
        if (sale.PercentageDiscount < tier.CreditBonusPercent && !sale.AddsToVIP) {
            return false;
        }

        if (!UserManager.Instance.User.SaleTimestamps.ContainsKey(sale.Key)) {
            UserManager.Instance.User.SaleTimestamps[sale.Key] = DateTime.UtcNow;
            UserManager.Instance.Save(true);
            return true;
        }

        DateTime saleStartTime = UserManager.Instance.User.SaleTimestamps[sale.Key];
        TimeSpan timeSpentInSale = DateTime.UtcNow - saleStartTime;
        // EDGE CASE
        if (sale.Duration.TotalSeconds == 0) {
            return true;
        } else if (timeSpentInSale <= sale.Duration) {
            // IN THIS SALE
            return true;
        } else {
            // END OF THIS SALE
            if (sale.Cooldown.TotalSeconds > 0 &&
                timeSpentInSale <= sale.Duration + sale.Cooldown) {
                return false;
            }
            // END OF COOLDOWN AND START OF NEXT SALE
            UserManager.Instance.User.SaleTimestamps[sale.Key] = DateTime.UtcNow;
            UserManager.Instance.Save(true);
            return true;
        }
    }
}
