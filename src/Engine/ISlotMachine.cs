using System;

namespace Engine
{
	// A machine the player plays: the reel machines, and the bonus machines (which have their own config and play through their views).
	public interface ISlotMachine
	{
		SlotConfig Config
		{
			get { return null; }
		}

		string GetBetResourceName()
		{
			return Config != null && Config.BetResource != null ? Config.BetResource : "Credits";
		}

		string GetMachineIdentifier()
		{
			return Config != null ? Config.MachineCategory : GetType().Name;
		}

		bool ShouldAutoSpinInTransition()
		{
			return Config != null && Config.AutoSpin;
		}

		T GetFeature<T>() where T : class
		{
			return null;
		}

		bool CanSpin(double betAmount, User user)
		{
			return user.GetResource(GetBetResourceName()).Count > 0;
		}

		Spin Spin(double betAmount, User user, SpinOptions options)
		{
			throw new NotSupportedException(GetType().Name + " has no reels to spin");
		}
	}
}
