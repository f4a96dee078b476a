/*
 * A SlotsStateMachine that starts with Autospinning set.
 */
using Engine;

public class AutoSpinSlotsStateMachine : SlotsStateMachine
{
	public AutoSpinSlotsStateMachine(ISlotMachine machine, User user, SlotMachineView view, GameLogic ui)
		: base(machine, user, view, ui)
	{
		Autospinning = true;
	}
}
