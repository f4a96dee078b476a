using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // Locks the reels that show the trigger symbol: each locked reel is a LockedReelBuff of the user's, whose stop the machine holds
    // (SlotMachine.SetStops) and whose turns count down with the machine's spins (BuffManager.Tick). While reels are locked, each
    // spin's wins are multiplied along the config's Multipliers; after each spin the reels showing the trigger lock.
    public class LockedReelsFeature
    {
        public LockedReelsFeature(LockedReelsConfig config, string machineName)
        {
            LastLockedReelsConfig = config;
            MachineName = machineName;
        }

        public LockedReelsConfig LastLockedReelsConfig { get; private set; }
        public string MachineName { get; private set; }
        public LockedReelResult LockedReelResult { get; private set; } = new LockedReelResult();
        // The locked spins played (0 while the reels have just locked).
        public int LockedSpins { get; private set; }

        // The multiplier of the locked spin just played (of the first one when the reels have just locked).
        public int CurrentMultiplier
        {
            get
            {
                List<int> multipliers = LastLockedReelsConfig.Multipliers;
                return multipliers.Count == 0 ? 1 : multipliers[System.Math.Min(System.Math.Max(LockedSpins - 1, 0), multipliers.Count - 1)];
            }
        }

        public IList<LockedReelBuff> GetLockedReelBuffs(User user)
        {
            return user.BuffManager.GetLockedReels(MachineName, null);
        }

        // A spin whose reels have stopped: its credit wins multiplied while reels are locked, then the reels that show the trigger
        // symbol lock on their stop.
        public LockedReelResult OnSpinEnd(SlotMachine machine, Spin spin, User user)
        {
            SpinResult result = spin.Result;
            IList<LockedReelBuff> buffs = GetLockedReelBuffs(user);
            bool locked = buffs.Count > 0;
            Count(buffs);
            if (locked)
            {
                foreach (Winning winning in result.Winnings.Where(w => w.Reward != null && w.Reward.Name == "Credits"))
                {
                    winning.Multiplier *= CurrentMultiplier;
                    winning.Reward.Count *= CurrentMultiplier;
                }
                if (LastLockedReelsConfig.EndCondition == "untillose" && result.Winnings.Count == 0)
                {
                    foreach (LockedReelBuff buff in buffs)
                    {
                        buff.TurnsRemaining = 0;
                    }
                }
            }
            // A reel that locks while others are locked joins them for the turns they have left.
            int turns = locked ? buffs.Max(b => b.TurnsRemaining) : LastLockedReelsConfig.Turns;
            for (int reel = 0; reel < result.MachineSymbols.Count; reel++)
            {
                if (!buffs.Any(b => b.ReelIndex == reel) && result.MachineSymbols[reel].Any(s => s.Name == LastLockedReelsConfig.TriggerSymbol))
                {
                    user.BuffManager.AddBuff(MachineName, machine.GetBetResourceName(), new LockedReelBuff { ReelIndex = reel, Stop = result.FinalPositions[reel], TotalTurns = turns });
                }
            }
            buffs = GetLockedReelBuffs(user);
            bool ended = locked && buffs.All(b => b.TurnsRemaining == 0);
            Count(buffs);
            LockedReelResult = new LockedReelResult { LockedReels = buffs.Where(b => b.TurnsRemaining > 0).Select(b => b.ReelIndex).ToList(), OnSpinEnd = ended };
            result.IsLockedReelsLastSpin = ended;
            return LockedReelResult;
        }

        private void Count(IList<LockedReelBuff> buffs)
        {
            LockedSpins = buffs.Select(b => b.TotalTurns - b.TurnsRemaining).DefaultIfEmpty(0).Max();
        }
    }
}
