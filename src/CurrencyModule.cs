using System;
using Engine;
using System.Collections.Generic;

/// <summary>
/// Class to grant base and adjusted currency packages. Base grants and adjusted grants are tracked.
/// </summary>
public class CurrencyModule : IPackageModule
{
    #region Constants / Fields

    /// <summary>
    /// GetGrantValue answers for the base amount under this prefix plus the currency name, e.g.
    /// "Base_Credits".
    /// </summary>
    public const string BaseCurrencyPrefix = "Base_";

    // The actual number of currency to give
    protected float m_quantity;

    // The base amount of currency to give
    protected float m_base;

    // The type of currency to grant
    protected string m_currencyName;

    #endregion

    /// <summary>
    /// Class to grant base and modified currency amounts. Base and adjusted values are tracked.
    /// </summary>
    /// <param name="currencyName"></param>
    /// <param name="quantity"></param>
    /// <param name="baseValue"></param>
    public CurrencyModule(string currencyName, float quantity, float baseValue)
    {
        m_currencyName = currencyName;
        // Both amounts are rounded once here, so every getter, grant and stat uses the rounded
        // value.
        m_quantity = PurchaseUtils.RoundCurrencyGrant(currencyName, quantity);
        m_base = PurchaseUtils.RoundCurrencyGrant(currencyName, baseValue);
    }

    #region IPackageModule

    public double GetGrantValue(string resourceName)
    {
        if (resourceName == m_currencyName)
        {
            return m_quantity;
        }
        else if (resourceName == BaseCurrencyPrefix + m_currencyName)
        {
            return m_base;
        }
        // Any other name, other currencies included, gives 0 so PackageModuleList can sum across
        // modules.
        return 0;
    }

    public void Grant()
    {
        var resource = new Resource
        {
            Name = m_currencyName,
            Count = m_quantity,
        };
        UserManager.Instance.User.UpdateResource(resource);
        // Overwritten on every currency grant; when one package holds several currency modules,
        // the last one granted sets it.
        UserManager.Instance.User.SetResource("PurchaseSweetenerLastCurrencyPurchase", m_quantity);
    }

    public Dictionary<string, object> SendStats()
    {
        // Credits go into heartbeat Inflow; any other currency goes through the generic inflow
        // tracker.
        if (m_currencyName == "Credits")
        {
            // Stat specific to credits hides in "Inflow".
            StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "purchase", m_quantity);
        }
        else
        {
            UserManager.Instance.User.Stats.TrackGenericInflow("purchase", m_currencyName, m_quantity);
        }
        // The key is lowercased, so "Credits" becomes "credits" and matches PiggyBankModule,
        // letting PackageModuleList add the two.
        return new Dictionary<string, object>()
        {
            {m_currencyName.ToLower(), m_quantity},
        };
    }

    public List<Resource> CalculateResourceGrants()
    {
        return new List<Resource>()
        {
            new Resource
            {
                Name = m_currencyName,
                Count = m_quantity,
            },
        };
    }
    #endregion
}
