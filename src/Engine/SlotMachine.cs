/*
 * Runs a reel spin end to end. Spin charges the bet, free while a respin is pending. Stop then
 * draws strip stops, and SetStops builds the window, putting locked reels and stuck symbols back
 * before Evaluate prices the paylines and scatters. After the features play, GrantBuffs turns this
 * window's wilds into sticky or locked-reel buffs for later spins, and AwardJackpots grows the
 * progressive tiers and swaps tier payouts for their current value. The winnings are credited only
 * after all of this, followed by XP and the machine high score.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // A reel machine: each spin takes the bet, stops the reels, pays the payline and scatter wins and grants the XP.
    public class SlotMachine : ISlotMachine
    {
        /// <summary>
        /// Recorded stop lists; when non-empty, DrawStops takes one of them instead of drawing from
        /// the strips.
        /// </summary>
        protected readonly MachineResultCollection m_results;
        /// <summary>
        /// The PRNG that Spin gives to options that carry none.
        /// </summary>
        protected readonly Random m_random;

        public SlotMachine(SlotConfig config, MachineResultCollection results, Random random)
        {
            Config = config;
            m_results = results;
            m_random = random;
            // Adds whatever feature objects ISlotFeature.For returns for this config; GetFeature
            // finds one by type.
            Features.AddRange(ISlotFeature.For(config));
        }

        public SlotConfig Config { get; private set; }

        // The features that play along with this machine's spins (locked reels, racing, chains...).
        public List<object> Features { get; } = new List<object>();

        public string GetBetResourceName()
        {
            // Credits when the config names no bet resource.
            return Config.BetResource ?? "Credits";
        }

        public string GetMachineIdentifier()
        {
            return Config.MachineCategory;
        }

        public bool ShouldAutoSpinInTransition()
        {
            return Config.AutoSpin;
        }

        public T GetFeature<T>() where T : class
        {
            return Features.OfType<T>().FirstOrDefault();
        }

        public double GetSpinCost(double betAmount)
        {
            // A credit bet costs its amount (bet 50 costs 50); any other bet resource costs 1 per
            // spin, whatever the bet.
            return GetBetResourceName() == "Credits" ? betAmount : 1;
        }

        public bool CanSpin(double betAmount, User user)
        {
            // && binds tighter than ||, so a pending respin may spin with any bet or balance.
            // Otherwise the bet must be positive and the balance must cover the cost.
            return RespinPending(user) || betAmount > 0 && user.GetResource(GetBetResourceName()).Count >= GetSpinCost(betAmount);
        }

        public virtual Spin Spin(double betAmount, User user, SpinOptions options)
        {
            options = options ?? new SpinOptions();
            if (options.PRNG == null)
            {
                options.PRNG = m_random;
            }
            Spin spin = new Spin { BetAmount = betAmount, SpinOptions = options };
            SpinResult result = spin.Result;
            // Read before Tick and before this spin's buffs are granted, so the cost follows the
            // buffs left by earlier spins.
            bool respin = RespinPending(user);
            user.BuffManager.Tick(Config.Name, GetBetResourceName());
            // The spin's cost as the change it makes to the bet resource (negative), as the machine root adds it to the credits.
            result.SpinCost = new Resource { Name = GetBetResourceName(), Count = respin ? 0 : -GetSpinCost(betAmount) };
            user.UpdateResource(result.SpinCost);
            // Counts every spin, respins included.
            user.UpdateResource(new Resource { Name = Config.Name + "_SpinCount", Count = 1 });
            // Order matters: features see the evaluated winnings and may change them, buffs come
            // from this window, and jackpots replace tier entries, all before the winnings are
            // credited below.
            Stop(result, betAmount, user, options);
            ISlotFeature.Play(this, spin, user);
            GrantBuffs(result, user);
            AwardJackpots(result, betAmount, user);
            foreach (Winning winning in result.Winnings)
            {
                // A new Resource per winning, so the winning's own reward object is not handed to
                // the user.
                user.UpdateResource(new Resource { Name = winning.Reward.Name, Count = winning.Reward.Count });
            }
            // Only spins that cost credits give XP; respins, with cost 0, and bets in other
            // resources give none.
            if (result.SpinCost.Name == "Credits" && result.SpinCost.Count < 0)
            {
                double exp = user.GetExpRewardForSpin(betAmount, 1);
                user.Exp += exp;
                if (Config.GrantMachineXP)
                {
                    user.UpdateResource(new Resource { Name = GameConfig.MachineXPResource + Config.Name, Count = exp });
                }
            }
            // The machine's mastery grows with the biggest win on it.
            if (spin.GetCreditsAwarded() > user.GetResource(Config.Name + "_highscore").Count)
            {
                user.SetResource(Config.Name + "_highscore", spin.GetCreditsAwarded());
            }
            // The OR keeps a flag already set during the spin; otherwise any buff from
            // GetLockedReels with no turns left marks this as the last locked spin.
            result.IsLockedReelsLastSpin = result.IsLockedReelsLastSpin || user.BuffManager.GetLockedReels(Config.Name, GetBetResourceName()).Any(b => b.TurnsRemaining == 0);
            return spin;
        }

        // Under a respin pattern (MultiStickyRespin, ReelRespin), the spins while wilds stay stuck or reels locked are respins: free.
        private bool RespinPending(User user)
        {
            // Any valid buff with turns left counts, not only sticky or locked ones.
            return Config.StickyPattern != null && Config.StickyPattern.EndsWith("Respin") && user.BuffManager.GetValidActiveBuffs(Config.Name, GetBetResourceName()).Any(b => b.TurnsRemaining > 0);
        }

        // With a StickyPattern, the wilds that land stick for the turns that StickyClearPattern ("<kind>:<turns>[:<melting states>]")
        // gives (kind Melting: they melt away over them); with ReelRespin, a reel that shows only wilds locks instead.
        protected void GrantBuffs(SpinResult result, User user)
        {
            if (string.IsNullOrEmpty(Config.StickyPattern))
            {
                return;
            }
            // Example: "Melting:3:2" gives kind Melting and 3 turns; "Sticky" or no pattern at all
            // gives 1 turn.
            string[] clear = (Config.StickyClearPattern ?? string.Empty).Split(':');
            int turns;
            if (clear.Length < 2 || !int.TryParse(clear[1], out turns))
            {
                turns = 1;
            }
            // Taken once before the loop, so buffs added here are not in it. It stops a wild or
            // reel already held from an earlier spin from gaining a second buff.
            List<Buff> held = user.BuffManager.GetValidActiveBuffs(Config.Name, GetBetResourceName());
            MachineSymbols window = result.MachineSymbols;
            for (int reel = 0; reel < window.Count; reel++)
            {
                if (Config.StickyPattern == "ReelRespin")
                {
                    if (window[reel].All(s => s.IsWild()) && !held.OfType<LockedReelBuff>().Any(b => b.ReelIndex == reel))
                    {
                        // The reel's strip stop is saved so that SetStops can put the reel back on
                        // it.
                        user.BuffManager.AddBuff(Config.Name, GetBetResourceName(), new LockedReelBuff { ReelIndex = reel, Stop = result.FinalPositions[reel], TotalTurns = turns });
                    }
                    continue;
                }
                for (int row = 0; row < window[reel].Count; row++)
                {
                    if (window[reel][row].IsWild() && !held.OfType<StickySymbolBuff>().Any(b => b.X == reel && b.Y == row))
                    {
                        // Any kind other than Melting makes a plain sticky buff.
                        StickySymbolBuff sticky = clear[0] == "Melting" ? new MeltingStickySymbolBuff() : new StickySymbolBuff();
                        sticky.StuckSymbol = window[reel][row];
                        sticky.X = reel;
                        sticky.Y = row;
                        sticky.TotalTurns = turns;
                        user.BuffManager.AddBuff(Config.Name, GetBetResourceName(), sticky);
                    }
                }
            }
        }

        // Each qualifying credit bet (at least the machine's MinBet) adds its share to every progressive tier; a pay table entry paying
        // a tier (RewardType GrandJackpot...) then wins that jackpot's value in credits, and below MinBet pays nothing.
        // The jackpot starts again (User.ResetJackpot) once the machine has shown the win.
        protected void AwardJackpots(SpinResult result, double betAmount, User user)
        {
            // With no game config, or no progressive config for this machine, jackpots are not
            // handled at all.
            ProgressiveJackpotConfig config = GameConfig.Instance == null ? null : GameConfig.Instance.GetProgressiveConfigForMachine(Config.Name);
            if (config == null)
            {
                return;
            }
            bool qualifies = GetBetResourceName() == "Credits" && betAmount >= config.MinBet;
            foreach (ProgressiveJackpotConfig.Tier tier in config.Jackpots)
            {
                double cap = config.Cap(tier.Name);
                // Example: value 1000, contribution 0.01 and bet 100 give 1001. A cap of 1000.5
                // holds it at 1000.5, and a cap of 0 or less means no cap.
                double value = user.GetJackpot(Config.Name, tier.Name, tier.StartValue) + (qualifies ? betAmount * tier.BetContribution : 0);
                user.Jackpots[Config.Name + ":" + tier.Name] = cap > 0 ? Math.Min(value, cap) : value;
            }
            // Backwards, so RemoveAt does not shift entries still to be visited.
            for (int i = result.Winnings.Count - 1; i >= 0; i--)
            {
                Payout paid = result.Winnings[i].Payout;
                if (!config.Jackpots.Any(t => t.Name == paid.RewardType))
                {
                    continue;
                }
                if (!qualifies)
                {
                    // A tier win on a bet below MinBet, or on a non-credit bet, is dropped from
                    // the winnings.
                    result.Winnings.RemoveAt(i);
                    continue;
                }
                // Read after the growth above, so the win includes this spin's contribution.
                double jackpot = user.GetJackpot(Config.Name, paid.RewardType, 0);
                // A new Payout with the jackpot as Amount; the config's pay table entry is left
                // unchanged.
                Payout payout = new Payout { Symbol = paid.Symbol, Type = paid.Type, Count = paid.Count, Amount = jackpot, LineCount = paid.LineCount };
                result.Winnings[i] = new WinningProgressiveJackpot { JackPotTier = paid.RewardType, Payout = payout, Reward = new Resource { Name = "Credits", Count = jackpot } };
            }
        }

        // Draws the stops and lays out and evaluates the window.
        protected virtual void Stop(SpinResult result, double betAmount, User user, SpinOptions options)
        {
            // SingleLineSlotMachine overrides this to redraw until the outcome matches.
            SetStops(result, DrawStops(Config.Layout, options), betAmount, user, options);
        }

        // Locked reels keep their stop and stuck symbols their place.
        protected void SetStops(SpinResult result, List<int> stops, double betAmount, User user, SpinOptions options)
        {
            List<Buff> buffs = user.BuffManager.GetValidActiveBuffs(Config.Name, GetBetResourceName());
            // Locked stops overwrite the drawn ones in place; locks past the reel count are
            // skipped.
            foreach (LockedReelBuff locked in buffs.OfType<LockedReelBuff>().Where(b => b.ReelIndex < stops.Count))
            {
                stops[locked.ReelIndex] = locked.Stop;
            }
            result.FinalPositions = stops;
            result.MachineSymbols = GetWindow(stops);
            foreach (StickySymbolBuff sticky in buffs.OfType<StickySymbolBuff>().Where(b => b.X < Config.ReelCount && b.Y < Config.VisibleSymbolsPerReel))
            {
                // Only the window changes, not the stops. The config's symbol of the same name is
                // preferred over the stored one.
                result.MachineSymbols[sticky.X][sticky.Y] = Config.Symbols.Find(s => s.Name == sticky.StuckSymbol.Name) ?? sticky.StuckSymbol;
            }
            // Evaluated after the overrides, so locked reels and stuck wilds pay.
            result.Winnings = Evaluate(result.MachineSymbols, betAmount, user, options);
            result.AnticipationResults = Anticipate(result.MachineSymbols);
            result.HypeHint = Config.HypeVariant == null ? null : Config.HypeVariant.Current;
        }

        // Each reel stops at a strip index drawn with the weights of the symbols on the strip.
        public List<int> DrawStops(List<WeightedReelLayout> layout, SpinOptions options)
        {
            if (m_results != null && m_results.Results.Count > 0)
            {
                // Copied, so SetStops changing locked reels in place leaves the recorded list
                // intact.
                return new List<int>(m_results.Results[options.Next(m_results.Results.Count)]);
            }
            List<int> stops = new List<int>();
            foreach (WeightedReelLayout reel in layout)
            {
                double pick = options.NextDouble() * reel.Sum(s => s.Weight);
                int stop = 0;
                // Example: weights 1, 2, 1 and a draw of 0.6 give pick 2.4. It drops to 1.4 after
                // stop 0 and to -0.6 after stop 1, so the stop is 1. The bound keeps rounding on
                // the last index.
                while (stop < reel.Count - 1 && (pick -= reel[stop].Weight) >= 0)
                {
                    stop++;
                }
                stops.Add(stop);
            }
            return stops;
        }

        public MachineSymbols GetWindow(List<int> stops)
        {
            MachineSymbols window = new MachineSymbols();
            for (int reel = 0; reel < Config.ReelCount; reel++)
            {
                WeightedReelLayout strip = Config.Layout[reel];
                // Rows wrap around the strip: on a 20-symbol strip, stop 19 shows indices 19, 0,
                // 1.
                window.Add(Enumerable.Range(0, Config.VisibleSymbolsPerReel).Select(row => strip[(stops[reel] + row) % strip.Count].Symbol).ToList());
            }
            return window;
        }

        // Every payline pays its best line payout (left to right, wilds standing in); every scatter symbol pays its best count anywhere.
        public List<Winning> Evaluate(MachineSymbols window, double betAmount, User user, SpinOptions options)
        {
            List<Winning> winnings = new List<Winning>();
            List<Payout> linePayouts = Config.Payouts.Where(p => p.Type != "Scatter").ToList();
            foreach (Payline payline in Config.Paylines)
            {
                List<SymbolWithPosition> symbols = Enumerable.Range(0, Config.ReelCount).Select(reel => new SymbolWithPosition { Symbol = window[reel][payline.RowOnReel(reel)], x = reel, y = payline.RowOnReel(reel) }).ToList();
                // At most one winning per payline: the highest Amount among payouts whose match
                // count reaches their Count, the earliest one on ties.
                Payout best = linePayouts.Where(p => LineMatches(p, symbols) >= p.Count).OrderByDescending(p => p.Amount).FirstOrDefault();
                if (best != null)
                {
                    winnings.Add(Win(new WinningLine { Payline = payline, Symbols = symbols }, best, betAmount, user, options));
                }
            }
            // Scatters are grouped by symbol and counted anywhere in the window with ==, not
            // CanStandIn, so wilds do not add to them.
            foreach (IGrouping<Symbol, Payout> scatter in Config.Payouts.Where(p => p.Type == "Scatter").GroupBy(p => p.Symbol))
            {
                List<SymbolWithPosition> found = new List<SymbolWithPosition>();
                for (int reel = 0; reel < window.Count; reel++)
                {
                    for (int row = 0; row < window[reel].Count; row++)
                    {
                        if (window[reel][row] == scatter.Key)
                        {
                            found.Add(new SymbolWithPosition { Symbol = scatter.Key, x = reel, y = row });
                        }
                    }
                }
                // The largest payout Count reached. With payouts for 3, 4 and 5 and four symbols
                // found, it is 4; it is 0 when none is reached.
                int count = scatter.Where(p => p.Count <= found.Count).Select(p => p.Count).DefaultIfEmpty(0).Max();
                // Every payout of that count pays, and a count of 0 pays nothing.
                foreach (Payout payout in scatter.Where(p => count > 0 && p.Count == count))
                {
                    winnings.Add(Win(new WinningScatter { Symbols = found, Matches = found.Select(s => new Point2 { x = s.x, y = s.y }).ToList() }, payout, betAmount, user, options));
                }
            }
            return winnings;
        }

        protected static int LineMatches(Payout payout, List<SymbolWithPosition> symbols)
        {
            if (payout is UnorderedLinePayout)
            {
                // Unordered: matching symbols anywhere on the line count.
                return symbols.Count(s => s.Symbol.CanStandIn(payout.Symbol));
            }
            int run = 0;
            // Ordered: the run from the first reel. W, W, A, B, with W standing in for A, gives 3
            // for A.
            while (run < symbols.Count && symbols[run].Symbol.CanStandIn(payout.Symbol))
            {
                run++;
            }
            return run;
        }

        protected Winning Win(Winning winning, Payout payout, double betAmount, User user, SpinOptions options)
        {
            double level = SymbolLevelMultiplier(payout.Symbol, user);
            winning.Payout = payout;
            // The level multiplier goes into Multiplier before scaling; non-credit rewards are
            // multiplied by it once more afterwards.
            winning.Multiplier *= level;
            winning.Reward = payout.GetScaledPayout(betAmount, user, winning.Multiplier, options);
            if (!payout.IsCredits)
            {
                winning.Reward.Count *= level;
            }
            return winning;
        }

        // An upgradeable symbol (SymbolLevels) pays its level's multiplier: the level is the player's resource "<machine><symbol>".
        private double SymbolLevelMultiplier(Symbol symbol, User user)
        {
            List<double> levels;
            if (symbol == null || Config.SymbolLevels == null || !Config.SymbolLevels.TryGetValue(symbol.Name, out levels) || levels.Count == 0)
            {
                return 1;
            }
            int level = (int)user.GetResource(Config.Name + symbol.Name).Count;
            // The level is clamped to the list: with levels 1, 1.5, 2, a resource of 5 pays 2 and
            // a resource of -1 pays 1.
            return levels[Math.Min(Math.Max(level, 0), levels.Count - 1)];
        }

        // Reels spin longer once the reels before them show all but one of the symbols a trigger needs.
        public AnticipationResults Anticipate(MachineSymbols window)
        {
            AnticipationResults anticipation = new AnticipationResults();
            foreach (string name in Config.AnticipationVariant.Current ?? new List<string>())
            {
                Payout trigger = Config.Payouts.Where(p => p.Type == "Scatter" && p.Symbol.Name == name).OrderBy(p => p.Count).FirstOrDefault();
                // The smallest scatter count for the symbol, or 3 without one;
                // RequiredSymbolCountForVFX keeps the last symbol's value.
                int required = trigger != null ? trigger.Count : 3;
                anticipation.RequiredSymbolCountForVFX = required;
                int seen = 0;
                for (int reel = 0; reel < window.Count; reel++)
                {
                    // Checked before counting this reel, so only earlier reels decide. With 3
                    // required and scatters on reels 0 and 1, reels 2 onward spin longer.
                    if (seen >= required - 1 && !anticipation.Reels.Contains(reel))
                    {
                        anticipation.Reels.Add(reel);
                    }
                    for (int row = 0; row < window[reel].Count; row++)
                    {
                        if (window[reel][row].Name == name)
                        {
                            seen++;
                            anticipation.Symbols.Add(new Point2 { x = reel, y = row });
                        }
                    }
                }
            }
            return anticipation;
        }
    }
}
