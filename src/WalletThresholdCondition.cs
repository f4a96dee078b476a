using Engine;
using Talvirio;
/// <summary>
/// Compares the user's credits with the network's median wallet and passes when that ratio lies
/// within the configured bounds, inclusive.
/// </summary>
public class WalletThresholdCondition : Condition
{
    public const string ConfigKey = "MedianWalletThreshold";

    public WalletThresholdCondition(double minWallet, double maxWallet)
    {
        MinRelativeWallet = minWallet;
        MaxRelativeWallet = maxWallet;
    }

    public double MinRelativeWallet
    {
        get;
        private set;
    }

    public double MaxRelativeWallet
    {
        get;
        private set;
    }
    
    public override bool IsValid()
    {
        User user = UserManager.Instance.User;
        if(user == null)
        {
            return false;
        }

        // A zero median would make the division meaningless, so the condition fails instead.
        if (Talvirio.RocketNetwork.MedianWallet == 0)
        {
            return false;
        }

        // For example, 500 credits against a median of 250 gives a ratio of 2, which passes for
        // bounds of 1 to 3.
        double relativeWalletScore = user.Credits / Talvirio.RocketNetwork.MedianWallet;
        return relativeWalletScore >= MinRelativeWallet && relativeWalletScore <= MaxRelativeWallet;
    }
}
