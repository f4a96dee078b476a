/*
 * A GameStateMachine that carries the machine object, user, screen view and game logic passed to
 * its constructor; none of these can be replaced afterwards.
 */
using Engine;

public class ScreenStateMachine : GameStateMachine
{
	public ScreenStateMachine(object machine, User user, ScreenBehavior view, GameLogic ui)
	{
		Machine = machine;
		User = user;
		View = view;
		UI = ui;
	}

	public object Machine { get; private set; }
	public User User { get; private set; }
	public ScreenBehavior View { get; private set; }
	public GameLogic UI { get; private set; }
}
