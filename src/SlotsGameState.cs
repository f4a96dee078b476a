/*
 * Base for the slot screen states, where each property reads through to the owning
 * SlotsStateMachine, so every state shares its view, UI, user, machine and LastSpin. When the
 * state machine is of another type the cast gives null and these properties throw.
 */
using Engine;

public class SlotsGameState : GameState
{
	protected SlotsStateMachine SlotsStateMachine
	{
		get { return StateMachine as SlotsStateMachine; }
	}

	public SlotMachineView View
	{
		get { return SlotsStateMachine.View; }
	}

	public GameLogic GameLogic
	{
		get { return SlotsStateMachine.UI; }
	}

	public User User
	{
		get { return SlotsStateMachine.User; }
	}

	public ISlotMachine SlotMachine
	{
		get { return (ISlotMachine)SlotsStateMachine.Machine; }
	}

	public Spin LastSpin
	{
		get { return SlotsStateMachine.LastSpin; }
		set { SlotsStateMachine.LastSpin = value; }
	}
}
