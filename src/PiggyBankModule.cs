/*
 * Package module for the piggy bank. The credit value is read from the user when the module is
 * built and used for grant values, stats and resource grants, while Grant collects the money
 * through PiggyBankManager.
 */
using System.Collections.Generic;
using Engine;

/// <summary>
/// Module which grants the money held in the current piggy bank.
/// </summary>
public class PiggyBankModule : IPackageModule
{
    protected float m_creditValue;

    public PiggyBankModule()
    {
        // A snapshot taken at construction; later changes to the bank do not change the reported
        // value.
        m_creditValue = (float)UserManager.Instance.User.MoneyInThePiggyBank;
    }

    #region IPackageModule

    public double GetGrantValue(string resourceName)
    {
        return resourceName == "Credits" ? m_creditValue : 0;
    }

    public void Grant()
    {
        var bank = PiggyBankManager.Instance.GetCurrentPiggyBank();
        // When there is no current bank, Grant does nothing.
        if (bank != null)
        {
            PiggyBankManager.Instance.CollectMoneyInThePiggyBank(bank.Name);
        }
    }

    public Dictionary<string, object> SendStats()
    {
        StatsManager.Instance.AppendHeartbeatStatsData("Inflow", "piggybank", m_creditValue);
        return new Dictionary<string, object>
        {
            {"credits", m_creditValue},
        };
    }

    public List<Resource> CalculateResourceGrants()
    {
        return new List<Resource>()
        {
            new Resource
            {
                Name = "Credits",
                Count = m_creditValue
            }
        };
    }

    #endregion
}
