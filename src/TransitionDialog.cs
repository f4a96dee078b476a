using System;

// What a transition to another screen shows first; the transition completes once it does.
public class TransitionDialog
{
	public event Action OnComplete;

	public void RaiseComplete()
	{
		Action handler = OnComplete;
		if (handler != null)
		{
			handler();
		}
	}
}
