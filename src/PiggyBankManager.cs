using System.Collections.Generic;
using UnityEngine;
using Engine;

/// <summary>
/// Lazily created singleton that picks the piggy bank the user is filling and sizes each bet's
/// contribution. The bank and package stay cached until CollectMoneyInThePiggyBank clears them.
/// </summary>
public class PiggyBankManager
{
    protected static PiggyBankManager instance = null;
    public List<PiggyBank> PiggyBanks { get; private set; }
    private PiggyBank m_currentPiggyBank;
    private PurchasePackage m_currentPiggyBankPackage;

    public PiggyBankManager ()
    {
        PiggyBanks = new List<PiggyBank>();
    }

    public static PiggyBankManager Instance
    {
        get { return instance ?? (instance = new PiggyBankManager()); }
    }

    /// <summary>
    /// Parsing from admin
    /// </summary>
    /// <param name="piggyBanks"></param>
    public void ParsePiggyBanks(List<object> piggyBanks)
    {
        // Replaces the whole list; the cached bank and package are not reset here.
        this.PiggyBanks = new List<PiggyBank>();
        this.PiggyBanks.AddRange(PiggyBank.ParsePiggyBanks(piggyBanks));
    }

    /// <summary>
    /// Utility function to handle collecting money in a piggy bank and doing the proper cleanup afterwards. 
    /// </summary>
    /// <param name="bankToPurchase"></param>
    public void CollectMoneyInThePiggyBank(string bankToPurchase)
    {
        UserManager.Instance.User.CollectMoneyInThePiggyBank(bankToPurchase);

        // We need to reset the piggy bank contribution
        m_currentPiggyBank = null;
        // Clear both caches so the next lookup checks the packages against the updated purchase
        // counts.
        m_currentPiggyBankPackage = null;

        // Now grab the next one we want to show
        GetCurrentPiggyBank();
    }

    /// <summary>
    /// Gets the piggy bank that the current user needs to be contributing to
    /// </summary>
    /// <returns></returns>
    public PiggyBank GetCurrentPiggyBank()
    {
       	// Only a non-null result is cached. While nothing qualifies, every call searches again.
       	if (m_currentPiggyBank == null)
        {
        	// Go through the list of piggy banks appropriately
            PurchasePackage pigPackage = GetCurrentPiggyBankPackage();

            // We haven't already decided on a package
            if (pigPackage != null)
            {
                m_currentPiggyBank = PiggyBanks.Find(b => b.Name == pigPackage.Name);
            }
		}

        return m_currentPiggyBank;
    }

    /// <summary>
    /// Gets the current piggy bank package
    /// </summary>
    /// <returns></returns>
    public PurchasePackage GetCurrentPiggyBankPackage()
    {
    	// Figure this out by running through the piggy banks...
        if (m_currentPiggyBankPackage == null)
        {
            User user = UserManager.Instance.User;

            // We haven't already decided on a package
            List<PurchasePackage> purchasePackagesForPage = PlatformConstants.PurchaseManager.GetPackagesForPage("PiggyBankPage");
            // Packages are tried in the purchase manager's order, and the first one that qualifies
            // wins. Packages with no bank of the same name are skipped.
            if (purchasePackagesForPage.Count > 0)
            {
                // Find a package appropriately..
                foreach (PurchasePackage package in purchasePackagesForPage)
                {
                    // Find the first bank we haven't purchased yet
                    PiggyBank bank = PiggyBanks.Find(b => b.Name == package.Name);
                    if (bank == null)
                    {
                        continue;
                    }

                    // If we've already purchased it...
                    if (user.PiggyBanksPurchased.ContainsKey(bank.Name))
                    {
                        // If we haven't purchased this one the max number of times...
                        if (bank.PurchaseLimit > user.PiggyBanksPurchased[bank.Name] || bank.PurchaseLimit == -1)
                        {
                            // Qualifies when PurchaseLimit is -1 (unlimited) or still above the
                            // purchase count, e.g. limit 3 with 2 bought.
                            m_currentPiggyBankPackage = package;
                            break;
                        }
                    }
                    else
                    {
                        // If the limit is at zero, continue the loop to the next item
                        if (bank.PurchaseLimit != 0)
                        {
                            // Never bought: any limit except 0 qualifies, including -1.
                            m_currentPiggyBankPackage = package;
                            break;
                        }
                    }
                    // Otherwise, CONTINUE THE LOOP because we need to write this values
                    // every time a user spins!
                }
            }
        }

        return m_currentPiggyBankPackage;
    }

    /// <summary>
    /// Called when the user places a bet
    /// </summary>
    /// <param name="bet"> The size of the bet </param>
    public void OnBet(double bet)
    {
        // Only contribute when the experiment is enabled
        var experiment = UserManager.Instance.GetExperiment("PiggyBank");

        // Only experiment value 1 adds contributions.
        if (experiment == 1)
        {
            var contribution = CalculateContribution(bet);
            UserManager.Instance.User.MoneyInThePiggyBank += contribution;
        }
    }

    /// <summary>
    /// Calculates the amount to contribute to the piggy bank
    /// </summary>
    /// <returns></returns>
    public double CalculateContribution(double bet)
    {
        double percent = CalculateContributionPercent();
        PiggyBank piggyBank = GetCurrentPiggyBank();

        // If you don't have a goal...you don't fill up the piggy bank
        if (piggyBank == null)
        {
            return 0;
        }

        // Figure out the cutoff...
        double cutoff = 0;
        // Takes the largest positive cutoff seen before the first negative one. A negative cutoff
        // ends the scan and disables the clamp below.
        foreach (PiggyBankContribution c in piggyBank.PiggyBankContributions)
        {
            if (c.Cutoff > cutoff)
            {
                cutoff = c.Cutoff;
            }
            else if (c.Cutoff < 0)
            {
                cutoff = c.Cutoff;
                break;
            }
        }

        var totalValue = UserManager.Instance.User.MoneyInThePiggyBank;

        // Clamp so that the bank lands exactly on the cutoff. Example: cutoff 1000, total 950, bet
        // 200 at 0.5 adds 50, not 100.
        if ((totalValue + (bet * percent)) > cutoff && cutoff > 0)
        {
            return cutoff - totalValue;
        }

        return bet * percent;
    }

    /// <summary>
    /// Calculates the percent of the current bet that one uses to contribute
    /// </summary>
    /// <returns></returns>
    public double CalculateContributionPercent()
    {
        double value = 0;
        var bank = GetCurrentPiggyBank();

        if (bank != null)
        {
            var purchasePackage = GetCurrentPiggyBankPackage();
            // The bank is set only from a non-null package, so purchasePackage is set here. The
            // first tier whose cutoff exceeds the package's Credits grant, or the first negative
            // tier, wins; otherwise the value stays 0.
            foreach (PiggyBankContribution contribution in bank.PiggyBankContributions)
            {
                var gc = purchasePackage.GetGrantValue("Credits");

                if (gc < contribution.Cutoff || contribution.Cutoff < 0)
                {
                    value = contribution.Percentage;
                    break;
                }
            }
        }

        return value;
    }

    /// <summary>
    /// Returns if the current Piggy Bank is full. 
    /// </summary>
    /// <returns></returns>
    public bool IsPiggyBankFull()
    {
        // Full means that no tier applies, so the percentage is zero within float tolerance.
        var percent = CalculateContributionPercent();
        return Mathf.Approximately((float)percent, (float)0);
    }
}
