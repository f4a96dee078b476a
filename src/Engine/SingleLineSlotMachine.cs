/*
 * Decides each spin's outcome before the reels. Stop picks a weighted bucket from the config's
 * payout weights, with an optional loss weight. It then redraws whole windows, up to MaxDraws
 * times, until the evaluated winnings show exactly that payout or, for a loss, no winning. A loss
 * window must also differ from the previous losing stops unless duplicates are allowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // A managed single-line machine: each spin first draws its outcome from the weighted payout buckets,
    // then stops the reels on a window that shows it.
    public class SingleLineSlotMachine : SlotMachine
    {
        /// <summary>
        /// Caps the redraws; after the last one the window stays as drawn, whether it matches the
        /// bucket or not.
        /// </summary>
        private const int MaxDraws = 2000;
        private List<int> m_lastLoss;

        /// <summary>
        /// No recorded results are passed, so stops always come from the reel strips.
        /// </summary>
        public SingleLineSlotMachine(SingleLineSlotConfig config, Random random) : base(config, null, random)
        {
        }

        public class PayoutBucket
        {
            // The winning this outcome shows; none for a loss.
            public Winning Payout { get; set; }
            public double Weight { get; set; }
        }

        public List<PayoutBucket> Buckets
        {
            get
            {
                SingleLineSlotConfig config = (SingleLineSlotConfig)Config;
                // A copy, so adding the loss weight leaves the config's dictionary unchanged.
                Dictionary<string, double> weights = new Dictionary<string, double>(config.PayoutConfigs.Current);
                if (config.LossConfigVariants.Count > 0)
                {
                    weights["Loss"] = config.LossConfigVariants.Current;
                }
                return weights.Select(w => new PayoutBucket { Weight = w.Value, Payout = w.Key == "Loss" ? null : new WinningLine { Payout = Config.Payouts.First(p => p.Key == w.Key), Payline = Config.Paylines[0] } }).ToList();
            }
        }

        protected override void Stop(SpinResult result, double betAmount, User user, SpinOptions options)
        {
            SingleLineSlotConfig config = (SingleLineSlotConfig)Config;
            List<PayoutBucket> buckets = Buckets;
            double pick = options.NextDouble() * buckets.Sum(b => b.Weight);
            // Example: weights A 1 and Loss 3 with a draw of 0.5 give pick 2; A leaves 1, and Loss
            // takes it below zero. The fallback covers rounding at the top.
            PayoutBucket bucket = buckets.FirstOrDefault(b => (pick -= b.Weight) < 0) ?? buckets.LastOrDefault();
            Payout wanted = bucket != null && bucket.Payout != null ? bucket.Payout.Payout : null;
            for (int draw = 0; draw < MaxDraws; draw++)
            {
                SetStops(result, DrawStops(Config.Layout, options), betAmount, user, options);
                bool shows = wanted == null ? result.Winnings.Count == 0 : result.Winnings.Count == 1 && result.Winnings[0].Payout.Key == wanted.Key;
                bool repeated = wanted == null && !config.AllowDuplicateResultsForLosses && m_lastLoss != null && m_lastLoss.SequenceEqual(result.FinalPositions);
                if (shows && !repeated)
                {
                    break;
                }
            }
            if (result.Winnings.Count == 0)
            {
                m_lastLoss = result.FinalPositions;
            }
        }
    }
}
