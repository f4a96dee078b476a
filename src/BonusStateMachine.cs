using Engine;

public class BonusStateMachine : ScreenStateMachine
{
	public BonusStateMachine(ISlotMachine machine, User user, ScreenBehavior view, GameLogic ui)
		: base(machine, user, view, ui)
	{
	}
}
