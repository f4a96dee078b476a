/*
 * Lists machines to unlock, parsed from a comma-separated string with each name trimmed, as in
 * BonusXPModifier.
 */
using System;

public class UnlockMachinesModifier : Modifier
{
	public UnlockMachinesModifier(string machineList)
	{
		this.Machines = machineList.Split(new char[]
		{
			','
		});
		for (int i = 0; i < this.Machines.Length; i++)
		{
			this.Machines[i] = this.Machines[i].Trim();
		}
	}

	public string[] Machines;

	public const string ConfigKey = "UnlockMachines";
}
