using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // Match-X picks: the winning asset is drawn by weight; the picks then reveal assets until the winning one has shown
    // RewardRequiredPicks times, no other asset reaching that many. The winning asset pays its multiplier times the bet.
    public class MatchXPickFeature : BasicBonusFeature
    {
        public MatchXPickFeature(PickMatchThreeBonusConfig config)
        {
            Config = config;
        }

        public PickMatchThreeBonusConfig Config { get; private set; }
        public Queue<PickRandomResult> Picks { get; private set; } = new Queue<PickRandomResult>();

        public Spin Spin(double betAmount, User user, Random random = null)
        {
            random = random ?? new Random(UnityEngine.Random.Range(0, int.MaxValue));
            List<PickRandomResult> results = Config.PossibleResults;
            double draw = random.NextDouble() * results.Sum(r => r.Weight);
            PickRandomResult winner = results.First(r => (draw -= r.Weight) < 0 || r == results.Last());
            Dictionary<string, int> shown = results.ToDictionary(r => r.Asset, r => 0);
            Picks = new Queue<PickRandomResult>();
            while (shown[winner.Asset] < Config.RewardRequiredPicks)
            {
                List<PickRandomResult> open = results.Where(r => r == winner || shown[r.Asset] < Config.RewardRequiredPicks - 1).ToList();
                PickRandomResult pick = open[random.Next(open.Count)];
                shown[pick.Asset]++;
                Picks.Enqueue(pick);
            }
            Spin spin = new Spin { BetAmount = betAmount };
            Resource reward = new Resource { Name = "Credits", Count = winner.Multiplier * betAmount };
            spin.Result.WinningResources.Add(reward);
            spin.Result.WinningAssetName = winner.Asset;
            spin.Result.TotalPicks = new Queue<PickRandomResult>(Picks);
            user.UpdateResource(reward);
            return spin;
        }
    }
}
