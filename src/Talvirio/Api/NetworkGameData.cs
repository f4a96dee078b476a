/*
 * Per-game network values: spend, level, VIP tier, payer churn probability and median wallet; Copy
 * returns a shallow clone.
 */
namespace Talvirio.Api
{
    public class NetworkGameData
    {
        public float TotalSpend { get; set; }
        public int Level { get; set; }
        public int VipTier { get; set; }
        public double PayerChurnProbability { get; set; }
        public double MedianWallet { get; set; }

        public static NetworkGameData Copy(NetworkGameData data)
        {
            return (NetworkGameData)data.MemberwiseClone();
        }
    }
}
