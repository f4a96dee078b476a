using System.Collections.Generic;

namespace Engine
{
	// A feature that plays along with a reel machine's spins: it sees each spin once the reels have stopped, before the wins are paid.
	public interface ISlotFeature
	{
		void OnSpin(SlotMachine machine, Spin spin, User user);

		// The features that a machine's config asks for.
		static List<object> For(SlotConfig config)
		{
			List<object> features = new List<object>();
			if (config.LockedReelsConfigs != null)
			{
				features.Add(new LockedReelsFeature(config));
			}
			if (config.RacingConfigs != null && config.RacingConfigs.Count > 0)
			{
				features.Add(new RacingFeature(config.RacingConfigs));
			}
			if (config.ChainLayout != null)
			{
				features.Add(new BreakingChainsSlotFeature(config.ChainLayout));
			}
			if (config.MultiScatterJackpotConfigVariant != null)
			{
				features.Add(new MultiScatterJackpotFeature());
			}
			if (config.MysterySymbolConfigs != null && config.MysterySymbolConfigs.Count > 0)
			{
				features.Add(new MysterySymbolFeature());
			}
			return features;
		}
	}
}
