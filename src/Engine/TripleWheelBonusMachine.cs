using System;
using System.Linq;

namespace Engine
{
    // The player picks TickersCount of the tickers; each wheel with a ticker spins. The win is (green + red) times yellow (1 when it
    // doesn't spin) times the bet, plus the user's grand jackpot when a spun wheel stops on it and the bet qualifies.
    public class TripleWheelBonusMachine
    {
        public TripleWheelBonusMachine(TripleWheelConfig config)
        {
            Config = config;
        }

        public TripleWheelConfig Config { get; private set; }

        public int GetRewardIndex(TripleWheelResult result, TripleWheelResult.Ticker ticker)
        {
            // Only wheels named by a drawn ticker have an index.
            return result.Indexes[ticker.Name];
        }

        // Draws the picks and the stops, and pays the win to the user.
        public TripleWheelResult GetResult(User user, Random random, out Resource reward)
        {
            TripleWheelResult result = new TripleWheelResult();
            // The ticker indexes are shuffled and the first TickersCount are taken. Several
            // tickers may name the same wheel.
            result.Tickers = Enumerable.Range(0, Config.Tickers.Count).OrderBy(i => random.Next()).Take(Config.TickersCount)
                .Select(i => new TripleWheelResult.Ticker { Name = Config.Tickers[i], ArrayIndex = i }).ToList();
            // Distinct spins a wheel only once, however many tickers name it.
            foreach (string wheel in result.Tickers.Select(t => t.Name).Distinct())
            {
                int index = MegaWheelBonusMachine.DrawIndex(Config.Payouts[wheel], random);
                MegaWheelPayout payout = Config.Payouts[wheel][index];
                result.Indexes[wheel] = index;
                result.WheelPrizes[wheel] = payout.BetMultiplier;
                // Once GrandJackpot is drawn, later wheels don't overwrite it.
                if (!string.IsNullOrEmpty(payout.JackpotType) && result.JackpotType != "GrandJackpot")
                {
                    result.JackpotType = payout.JackpotType;
                }
            }
            double prize;
            // With green 2, red 3, yellow 4 and a bet of 10, the win is (2 + 3) × 4 × 10 = 200.
            // Without yellow it is 5 × 1 × 10 = 50.
            double multiplier = result.WheelPrizes.TryGetValue("WheelLayoutYellow", out prize) ? prize : 1;
            double sum = result.WheelPrizes.Where(p => p.Key != "WheelLayoutYellow").Sum(p => p.Value);
            reward = new Resource { Name = "Credits", Count = sum * multiplier * user.BetAmount };
            ProgressiveJackpotConfig jackpot = GameConfig.Instance != null ? GameConfig.Instance.GetProgressiveConfigForMachine(Config.Name) : null;
            // The grand jackpot is added only with a progressive config and a bet of at least its
            // MinBet. Other jackpot types add nothing here.
            if (result.JackpotType == "GrandJackpot" && jackpot != null && user.BetAmount >= jackpot.MinBet)
            {
                reward.Count += user.GetJackpot(Config.Name, result.JackpotType, 0);
                // Reset only after its amount has been added to the reward.
                user.ResetJackpot(Config.Name, result.JackpotType);
            }
            user.UpdateResource(reward);
            return result;
        }
    }
}
