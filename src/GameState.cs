public class GameState
{
	public virtual void EnterState()
	{
	}

	public virtual void ExitState()
	{
	}
}
