using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Engine
{
	// Locks the reels that show the trigger symbol (LockedReelBuff: the machine holds their stops) while the others respin
	// with a growing win multiplier (see LockedReelsConfig).
	public class LockedReelsFeature : ISlotFeature
	{
		private readonly SlotConfig m_config;

		public LockedReelsFeature(SlotConfig config)
		{
			m_config = config;
			JToken token = config.LockedReelsConfigs;
			Configs = token is JArray ? token.ToObject<List<LockedReelsConfig>>() : new List<LockedReelsConfig> { token.ToObject<LockedReelsConfig>() };
			LastLockedReelsConfig = Configs.FirstOrDefault() ?? new LockedReelsConfig();
		}

		public List<LockedReelsConfig> Configs { get; private set; }
		public LockedReelsConfig LastLockedReelsConfig { get; private set; }
		public LockedReelResult LockedReelResult { get; private set; }
		public double CurrentMultiplier { get; private set; } = 1;

		public IList<LockedReelBuff> GetLockedReelBuffs(User user)
		{
			return user.BuffManager.GetLockedReels(m_config.Name, m_config.BetResource ?? "Credits");
		}

		public void OnSpin(SlotMachine machine, Spin spin, User user)
		{
			SpinResult result = spin.Result;
			IList<LockedReelBuff> locked = GetLockedReelBuffs(user);
			LockedReelResult = new LockedReelResult { LockedReels = locked.Select(b => b.ReelIndex).ToList() };
			if (locked.Count > 0)
			{
				LockedReelBuff first = locked[0];
				List<double> multipliers = LastLockedReelsConfig.Multipliers;
				CurrentMultiplier = multipliers.Count == 0 ? 1 : multipliers[System.Math.Min(first.TotalTurns - first.TurnsRemaining - 1, multipliers.Count - 1)];
				foreach (Winning winning in result.Winnings.Where(w => w.Reward != null && w.Reward.Name == "Credits"))
				{
					winning.Multiplier *= CurrentMultiplier;
					winning.Reward.Count *= CurrentMultiplier;
				}
				if (LastLockedReelsConfig.EndCondition == "untillose")
				{
					foreach (LockedReelBuff buff in locked)
					{
						buff.TurnsRemaining = result.Winnings.Count == 0 ? 0 : System.Math.Max(buff.TurnsRemaining, 1);
					}
				}
				LockedReelResult.OnSpinEnd = locked.All(b => b.TurnsRemaining == 0);
				return;
			}
			CurrentMultiplier = 1;
			foreach (LockedReelsConfig config in Configs)
			{
				List<int> reels = Enumerable.Range(0, result.MachineSymbols.Count).Where(r => result.MachineSymbols[r].Any(s => s.Name == config.TriggerSymbol)).ToList();
				if (result.MachineSymbols.Sum(r => r.Count(s => s.Name == config.TriggerSymbol)) < config.TriggerCount)
				{
					continue;
				}
				LastLockedReelsConfig = config;
				foreach (int reel in reels)
				{
					user.BuffManager.AddBuff(m_config.Name, m_config.BetResource ?? "Credits", new LockedReelBuff { ReelIndex = reel, Stop = result.FinalPositions[reel], TotalTurns = config.Turns });
				}
				LockedReelResult.OnTrigger = true;
				LockedReelResult.LockedReels = reels;
				CurrentMultiplier = config.Multipliers.FirstOrDefault();
				return;
			}
		}
	}
}
