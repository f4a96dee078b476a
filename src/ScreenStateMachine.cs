using Engine;

public class ScreenStateMachine : GameStateMachine
{
	public ScreenStateMachine(ISlotMachine machine, User user, ScreenBehavior view, GameLogic ui)
	{
		Machine = machine;
		User = user;
		View = view;
		UI = ui;
	}

	public ISlotMachine Machine { get; private set; }
	public User User { get; private set; }
	public ScreenBehavior View { get; private set; }
	public GameLogic UI { get; private set; }
}
