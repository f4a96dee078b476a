using System.Collections.Generic;
using System.Linq;

namespace Engine
{
	// Locks the reels that show the trigger symbol: while locked, each spin shows them unchanged (Apply, before the wins are found)
	// and its wins are multiplied; after the spin (OnSpinEnd) new reels lock and the turns count down.
	public class LockedReelsFeature
	{
		public LockedReelsFeature(LockedReelsConfig config)
		{
			LastLockedReelsConfig = config;
		}

		public LockedReelsConfig LastLockedReelsConfig { get; private set; }
		public LockedReelResult LockedReelResult { get; private set; } = new LockedReelResult();
		public List<LockedReelBuff> Buffs { get; private set; } = new List<LockedReelBuff>();
		public int LockedSpins { get; private set; }

		public int CurrentMultiplier
		{
			get
			{
				List<int> multipliers = LastLockedReelsConfig.Multipliers;
				return multipliers.Count == 0 ? 1 : multipliers[System.Math.Min(LockedSpins, multipliers.Count - 1)];
			}
		}

		public IList<LockedReelBuff> GetLockedReelBuffs(User user)
		{
			return Buffs;
		}

		public void Apply(MachineSymbols window)
		{
			foreach (LockedReelBuff buff in Buffs.Where(b => b.TurnsRemaining > 0 && b.ReelIndex < window.Count))
			{
				window[buff.ReelIndex] = new List<Symbol>(buff.Symbols);
			}
		}

		public LockedReelResult OnSpinEnd(SpinResult result)
		{
			Buffs.RemoveAll(b => b.TurnsRemaining <= 0);
			bool locked = Buffs.Count > 0;
			bool won = result.Winnings.Count > 0;
			if (locked)
			{
				LockedSpins++;
				Buffs.ForEach(b => b.TurnsRemaining = LastLockedReelsConfig.EndCondition == "untillose" && !won ? 0 : b.TurnsRemaining - 1);
			}
			for (int reel = 0; reel < result.MachineSymbols.Count; reel++)
			{
				if (!Buffs.Any(b => b.ReelIndex == reel) && result.MachineSymbols[reel].Any(s => s.Name == LastLockedReelsConfig.TriggerSymbol))
				{
					Buffs.Add(new LockedReelBuff { ReelIndex = reel, Symbols = new List<Symbol>(result.MachineSymbols[reel]), TotalTurns = LastLockedReelsConfig.Turns, TurnsRemaining = LastLockedReelsConfig.Turns });
				}
			}
			bool ended = locked && Buffs.All(b => b.TurnsRemaining == 0);
			if (ended)
			{
				LockedSpins = 0;
			}
			LockedReelResult = new LockedReelResult { LockedReels = Buffs.Where(b => b.TurnsRemaining > 0).Select(b => b.ReelIndex).ToList(), OnSpinEnd = ended };
			result.IsLockedReelsLastSpin = ended;
			return LockedReelResult;
		}
	}
}
