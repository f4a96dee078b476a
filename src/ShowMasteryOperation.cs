/*
 * Shows the machine mastery toaster for a mastery level, in the background, and hides it when the
 * operation ends. When the "MachineMastery" experiment value is 0, it completes without touching
 * the UI. Otherwise it updates the mastery display. For a nonzero level it also shows the toaster
 * once, waits 5 seconds and completes. A skip ends the operation 1 second later.
 */
using System.Collections;
using Engine;
using UnityEngine;

public class ShowMasteryOperation : MachineViewOperation
{
	private bool shownToaster;

	private MachineMasteryLevel MasteryLevel;

	public bool ShouldShow { get; private set; }

	private readonly float AnimationDuration;

	private bool IsSkipped { get; set; }

	public ShowMasteryOperation(SimpleMachineView view, MachineMasteryLevel masteryLevel)
		: base(view)
	{
		base.RunInBackground = true;
		base.Skippable = true;
		base.SkipBlock = true;
		base.AutoComplete = false;
		// A null level or level 0 still updates the mastery display in Process, but shows no
		// toaster.
		if (masteryLevel != null && masteryLevel.Level != 0)
		{
			ShouldShow = true;
		}
		else
		{
			ShouldShow = false;
		}
		AnimationDuration = 5f;
		MasteryLevel = masteryLevel;
	}

	protected override IEnumerator Process()
	{
		if (UserManager.Instance.GetExperiment("MachineMastery") == 0)
		{
			Complete();
			yield break;
		}
		base.View.Root.UI.UpdateMastery(MasteryLevel);
		if (!ShouldShow)
		{
			Complete();
			yield break;
		}
		if (!shownToaster)
		{
			base.View.Root.UI.ShowMasteryToaster(MasteryLevel);
			shownToaster = true;
		}
		if (AnimationDuration > 0f)
		{
			yield return new WaitForSeconds(AnimationDuration);
		}
		Complete();
	}

	public override bool Skip()
	{
		// Only the first call starts the delayed skip. The method always returns false, and the
		// skip runs OnSkipped and Complete 1 second later.
		if (!IsSkipped)
		{
			IsSkipped = true;
			UnityRunner.Instance.StartCoroutine(DelayedSkip(1f));
		}
		return false;
	}

	private IEnumerator DelayedSkip(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		OnSkipped();
		Complete();
	}

	protected override void OnSkippedOrCompleted()
	{
		base.View.Root.UI.HideMasteryToaster();
	}
}
