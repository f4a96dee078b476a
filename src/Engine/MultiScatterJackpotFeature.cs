using System.Linq;

namespace Engine
{
	// Pays the machine's multi-scatter jackpot (see MultiScatterJackpotConfig).
	public class MultiScatterJackpotFeature : ISlotFeature
	{
		public void OnSpin(SlotMachine machine, Spin spin, User user)
		{
			MultiScatterJackpotConfig config = machine.Config.GetMultiScatterJackpotConfigForMachine(machine.Config.Name);
			if (config == null || spin.BetAmount < config.MinBet)
			{
				return;
			}
			int count = spin.Result.MachineSymbols.Sum(reel => reel.Count(s => s.Name == config.Symbol));
			int best = -1;
			for (int i = 0; i < config.MatchCounts.Count && i < config.Jackpots.Count; i++)
			{
				if (config.MatchCounts[i] <= count && (best < 0 || config.MatchCounts[i] > config.MatchCounts[best]))
				{
					best = i;
				}
			}
			if (best < 0)
			{
				return;
			}
			Resource reward = new Resource { Name = "Credits", Count = config.Jackpots[best] * spin.BetAmount };
			spin.Result.MultiScatterJackpotResult = new MultiScatterJackpotResult { MatchCount = config.MatchCounts[best], Reward = reward };
			spin.Result.WinningResources.Add(reward);
			user.UpdateResource(new Resource { Name = reward.Name, Count = reward.Count });
		}
	}
}
