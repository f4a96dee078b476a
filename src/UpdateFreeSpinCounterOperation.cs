/*
 * A machine view step that waits an optional delay and then refreshes the free spin counter.
 */
using System.Collections;
using UnityEngine;

public class UpdateFreeSpinCounterOperation : MachineViewOperation
{
	public UpdateFreeSpinCounterOperation(SimpleMachineView view, float delay)
		: base(view)
	{
		Delay = delay;
		Skippable = true;
	}

	public float Delay { get; private set; }

	protected override IEnumerator Process()
	{
		if (Delay > 0f)
		{
			yield return new WaitForSeconds(Delay);
		}
	}

	/// <summary>
	/// Runs whether the step is skipped or completed, so the counter still updates when the wait is
	/// skipped. No refresh happens when the bet resource is Credits; any other resource's count is
	/// shown, truncated to int.
	/// </summary>
	protected override void OnSkippedOrCompleted()
	{
		string resource = View.Machine.GetBetResourceName();
		if (resource != "Credits")
		{
			View.UpdateFreespinCount((int)UserManager.Instance.User.GetResource(resource).Count);
		}
	}
}
