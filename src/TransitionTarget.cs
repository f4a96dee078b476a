/// <summary>
/// Screens a transition can lead to, numbered 0 to 4 in declared order.
/// </summary>
public enum TransitionTarget
{
	MainSlot,
	FreeSpinSlot,
	Bonus,
	Progressive,
	MachineEvent
}
