using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // A match-X pick bonus: the picks needed to win an asset, and the possible assets (MiniJSON {"Asset", "Multiplier", "Weight"}).
    public class PickMatchThreeBonusConfig : BonusBaseConfig
    {
        public PickMatchThreeBonusConfig(int matchesRequired, List<object> results)
        {
            RewardRequiredPicks = matchesRequired;
            PossibleResults = (results ?? new List<object>()).OfType<Dictionary<string, object>>().Select(r => new PickRandomResult
            {
                Asset = r["Asset"] as string,
                Multiplier = Convert.ToDouble(r["Multiplier"]),
                Weight = r.ContainsKey("Weight") ? Convert.ToDouble(r["Weight"]) : 1
            }).ToList();
        }

        public int RewardRequiredPicks { get; set; }
        public List<PickRandomResult> PossibleResults { get; set; }
    }
}
