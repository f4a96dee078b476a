/*
 * Passes while the payer churn probability reported by RocketNetwork lies within MinChurn to
 * MaxChurn, inclusive at both ends; the parser defaults these bounds to 0 and 1.
 */
using Engine;
using Talvirio;
public class ChurnCondition : Condition
{
	public const string ConfigKey = "Churn";

    public ChurnCondition(double minChurn, double maxChurn)
	{
        MinChurn = minChurn;
        MaxChurn = maxChurn;
    }

    public double MinChurn
    {
        get;
        private set;
    }

    public double MaxChurn
    {
        get;
        private set;
    }
    
    public override bool IsValid()
    {
        return Talvirio.RocketNetwork.PayerChurnProbability >= MinChurn && Talvirio.RocketNetwork.PayerChurnProbability <= MaxChurn;
    }
}
