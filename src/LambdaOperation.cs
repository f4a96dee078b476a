/*
 * A machine operation that runs one action and then finishes at once; a null action does nothing.
 */
using System;
using System.Collections;

public class LambdaOperation : MachineOperation
{
	public LambdaOperation(Action action)
	{
		Action = action;
	}

	public Action Action { get; private set; }

	protected override IEnumerator Process()
	{
		if (Action != null)
		{
			Action();
		}
		yield break;
	}
}
