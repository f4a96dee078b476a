using UnityEngine;

// A machine view whose shifting reels slide an animation over each symbol they move.
public class DeluxeMachine : SimpleMachineView
{
	/// <summary>
	/// The object slid over a moving symbol; the view has one field for it.
	/// </summary>
	public GameObject SymbolSlidingInstance;
}
