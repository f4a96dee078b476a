/*
 * A single, lazily created machine that switches between game states. TransitionTo deactivates and
 * exits the current state before it attaches and enters the next one.
 */
using UnityEngine;

public class GameStateMachine
{
	private static GameStateMachine s_instance;

	public static GameStateMachine Instance
	{
		get { return s_instance ?? (s_instance = new GameStateMachine()); }
	}

	public MonoBehaviour Game { get; set; }

	public GameState CurrentState { get; private set; }

	public void TransitionTo(GameState next)
	{
		GameState previous = CurrentState;
		if (previous != null)
		{
			previous.Active = false;
			previous.ExitState();
		}
		// A null next state leaves no current state after the old one exits.
		CurrentState = next;
		if (next != null)
		{
			next.StateMachine = this;
			next.Active = true;
			next.EnterState();
		}
	}
}
