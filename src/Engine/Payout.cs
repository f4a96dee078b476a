using System.Collections.Generic;

namespace Engine
{
    public class Payout
    {
        public Symbol Symbol { get; set; }
        // OrderedLine (left to right on a payline), UnorderedLine (anywhere on a payline) or Scatter (anywhere on the reels).
        public string Type { get; set; }
        public int Count { get; set; }
        public double Amount { get; set; }
        public string RewardType { get; set; } = "Credits";
        // Line pays are per line bet: the bet spread over this many lines.
        public int LineCount { get; set; } = 1;

        public string Key
        {
            get { return Symbol.Name + ":" + Type + ":" + Count; }
        }

        public bool IsCredits
        {
            get { return RewardType == "Credits"; }
        }

        public Resource GetScaledPayout(double betAmount, User user, double multiplier = 1, SpinOptions options = null)
        {
            if (!IsCredits)
            {
                return new Resource { Name = RewardType, Count = Amount };
            }
            double bet = Type == "Scatter" ? betAmount : betAmount / System.Math.Max(1, LineCount);
            return new Resource { Name = RewardType, Count = Amount * bet * multiplier };
        }

        public List<Symbol> GetMatchingSymbols()
        {
            return new List<Symbol> { Symbol };
        }

        public override string ToString()
        {
            return Key + " " + Amount + " " + RewardType;
        }
    }
}
