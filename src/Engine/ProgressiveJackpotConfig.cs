using System.Collections.Generic;

namespace Engine
{
    // A machine's progressive jackpots (GameConfig.ProgressiveJackpotConfigs, by machine name): a bet of at least MinBet
    // qualifies for them; each tier grows from its start value until won (with time, and by BetContribution of each qualifying bet),
    // the grand one up to GrandJackpotCap (0: no cap).
    public class ProgressiveJackpotConfig
    {
        public class Tier
        {
            public string Name { get; set; }
            public double StartValue { get; set; }
            public double GrowthPerSecond { get; set; }
            public double WinChancePerSecond { get; set; }
            public double BetContribution { get; set; }
        }

        public double MinBet { get; set; }
        public double GrandJackpotCap { get; set; }
        public List<Tier> Jackpots { get; set; } = new List<Tier>();

        public double StartValue(string jackpotName)
        {
            Tier tier = Jackpots.Find(t => t.Name == jackpotName);
            return tier == null ? 0 : tier.StartValue;
        }

        public double Cap(string jackpotName)
        {
            return jackpotName == "GrandJackpot" ? GrandJackpotCap : 0;
        }
    }
}
