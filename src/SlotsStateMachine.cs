using Engine;

public class SlotsStateMachine : ScreenStateMachine
{
	public SlotsStateMachine(ISlotMachine machine, User user, SlotMachineView view, GameLogic ui)
		: base(machine, user, view, ui)
	{
	}

	public new SlotMachineView View
	{
		get { return (SlotMachineView)base.View; }
	}

	public Spin LastSpin { get; set; }

	public bool Autospinning { get; set; }
}
