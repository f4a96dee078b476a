/*
 * A bonus screen that passes sounds and its final multiplier to the Sound and Completed callbacks,
 * doing nothing when a callback is unset.
 */
using System;
using System.Collections.Generic;

public class MainMachineEventBonusMachine : ScreenBehavior
{
	public List<double> Winnings = new List<double>();
	public Action<MachineEventSound> Sound;
	public Action<double> Completed;

	public void PlaySound(MachineEventSound sound)
	{
		if (Sound != null)
		{
			Sound(sound);
		}
	}

	public void Complete(double multiplier)
	{
		if (Completed != null)
		{
			Completed(multiplier);
		}
	}
}
