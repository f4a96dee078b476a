/*
 * Waits Seconds, or no time when Seconds is zero or negative; Skippable goes to the base
 * operation.
 */
using System.Collections;
using UnityEngine;

public class WaitOperation : MachineOperation
{
	public WaitOperation(float seconds, bool skippable)
	{
		Seconds = seconds;
		Skippable = skippable;
	}

	public float Seconds { get; private set; }

	protected override IEnumerator Process()
	{
		if (Seconds > 0f)
		{
			yield return new WaitForSeconds(Seconds);
		}
	}
}
