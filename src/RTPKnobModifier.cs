/*
 * Per-machine percent that GameEventManager.GetActiveModifierForMachine sums across the active
 * events matching a machine.
 */
using System.Collections.Generic;

public class RTPKnobModifier : BaseMultiMachineModifier
{
	public RTPKnobModifier(List<object> machines, float modifierPercent):base(machines)
	{
		this.ModifierPercent = modifierPercent;
	}

	public float ModifierPercent;
	
	public const string ConfigKey = "RTPKnob";
}
