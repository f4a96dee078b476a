/*
 * XP multiplier modifier built from a comma-separated machine string, with each name trimmed, so
 * "A, B" yields "A" and "B".
 */
using System;

public class BonusXPModifier : Modifier
{
	public BonusXPModifier(string machineList, double xpMultiplier)
	{
		this.Machines = machineList.Split(new char[]
		{
			','
		});
		for (int i = 0; i < this.Machines.Length; i++)
		{
			this.Machines[i] = this.Machines[i].Trim();
		}
		this.XPMultiplier = xpMultiplier;
	}

	public string[] Machines;

	public double XPMultiplier;

	public const string ConfigKey = "BonusXP";
}
