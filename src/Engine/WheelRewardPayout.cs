/*
 * Maps reward type names to payout amounts, beside a level-up spin reward; the dictionary starts
 * empty.
 */
using System.Collections.Generic;

namespace Engine
{
    public class WheelRewardPayout
    {
        public double LevelUpSpinReward { get; set; }
        public Dictionary<string, double> Payouts { get; set; } = new Dictionary<string, double>();
    }
}
