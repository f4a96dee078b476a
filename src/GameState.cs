/// <summary>
/// Base state with empty enter, exit and transition hooks; the machine sets its owner and its
/// Active flag.
/// </summary>
public class GameState
{
	public GameStateMachine StateMachine { get; internal set; }

	public bool Active { get; internal set; }

	public virtual void EnterState()
	{
	}

	public virtual void ExitState()
	{
	}

	public virtual void TransitionComplete()
	{
	}
}
