/*
 * Shows the bonus win celebration for a credit amount the caller passes in, then starts the credit
 * count-up. It works like the big win operation but has one tier: it shows only when the amount
 * divided by the bet reaches BigWinThreshold. Process plays the animation through the root's
 * "EnterBigWin" transition if there is one, and otherwise spawns it and waits on the clock.
 * OnSkippedOrCompleted animates the stored CreditAmount and destroys the instance.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

public class ShowBonusWinOperation : MachineViewOperation
{
	private SimpleTransition TransitionToUse;

	private readonly SimpleMachineRoot.WinAnimation AnimationToUse;

	private double CreditAmount;

	private double WinRatio { get; set; }

	private GameObject AnimationInstance { get; set; }

	private bool IsSkipped { get; set; }

	public float AnimationDuration { get; private set; }

	private DateTime EndAnimationTime { get; set; }

	private float CreditRollupDuration { get; set; }

	public bool ShouldShow { get; private set; }

	public ShowBonusWinOperation(SimpleMachineView view, double creditAmount)
		: base(view)
	{
		base.Skippable = false;
		base.SkipBlock = true;
		base.AutoComplete = false;
		// Kept for OnSkippedOrCompleted, which animates this amount and not the spin's award.
		CreditAmount = creditAmount;
		if (base.View.Machine.Config != null && base.View.LastSpinResult.Spin != null)
		{
			double betAmount = base.View.LastSpinResult.Spin.BetAmount;
			if (betAmount > 0.0)
			{
				// With a bet of 0, WinRatio stays 0 and CreditRollupDuration stays 0.
				WinRatio = creditAmount / betAmount;
				CreditRollupDuration = BaseMachineSpecificUI.GetRollupSecondsForMultiplier(WinRatio, view.Machine.Config);
			}
			if (WinRatio >= base.View.Machine.Config.BigWinThreshold)
			{
				ShouldShow = true;
				AnimationToUse = base.View.Root.BonusWinAnimation;
				if (AnimationToUse != null)
				{
					// A rollup time gets one extra second, so a rollup of 3 gives 4 seconds.
					// Without one, the animation's own Duration is used.
					AnimationDuration = ((CreditRollupDuration > 0f) ? (CreditRollupDuration + 1f) : AnimationToUse.Duration);
				}
			}
		}
	}

	protected override IEnumerator Process()
	{
		if (!ShouldShow)
		{
			Complete();
			yield break;
		}
		if (AnimationToUse != null)
		{
			TransitionToUse = base.View.Root.FindTransition("EnterBigWin", false);
			if (TransitionToUse != null)
			{
				foreach (SimpleTransition.TransitionStep step in from s in TransitionToUse.Steps
					where s.Swappable
					select s)
				{
					step.PrefabToSpawn = new GameObject[1] { AnimationToUse.Prefab };
					step.Parent = base.View.transform;
					step.DurationSeconds = AnimationDuration;
					// Unlike the big win path, the spawned instance gets no credit target; it is
					// only stored for Skip and cleanup.
					step.OnExecute += delegate(SimpleTransition.TransitionStepOperation t)
					{
						if (t.SpawnedInstance != null)
						{
							AnimationInstance = t.SpawnedInstance;
						}
					};
				}
				TransitionToUse.OnComplete += OnTransitionComplete;
				// On this path the operation completes through OnTransitionComplete.
				TransitionToUse.Trigger();
			}
			else
			{
				AnimationInstance = Util.InstantiateOnParent(AnimationToUse.Prefab, base.View.transform);
				if (AnimationDuration > 0f)
				{
					EndAnimationTime = DateTime.Now + TimeSpan.FromSeconds(AnimationDuration);
					// EndAnimationTime is read again on each frame, so a Skip during this loop
					// ends the wait within about 1 second.
					while (DateTime.Now < EndAnimationTime)
					{
						yield return null;
					}
				}
				Complete();
			}
		}
		else
		{
			Complete();
		}
	}

	public override bool Skip()
	{
		// Only the first call after an instance exists has an effect. The transition is skipped
		// after a fixed 1 second delay, and the method always returns false.
		if (!IsSkipped && AnimationInstance != null)
		{
			IsSkipped = true;
			EndAnimationTime = DateTime.Now + TimeSpan.FromSeconds(1.0);
			if (TransitionToUse != null)
			{
				UnityRunner.Instance.StartCoroutine(DelayedSkip(1f));
			}
		}
		return false;
	}

	private IEnumerator DelayedSkip(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (TransitionToUse != null)
		{
			TransitionToUse.Skip();
		}
	}

	protected override void OnSkippedOrCompleted()
	{
		base.View.Root.ResetMusicIdle();
		base.View.Root.UI.CurrentSlotMachineUI.StartUpdateCreditsAnimations(CreditAmount, base.View.IsSecondaryMachine());
		TransitionToUse = null;
		if (AnimationInstance != null)
		{
			UnityEngine.Object.Destroy(AnimationInstance);
			AnimationInstance = null;
		}
	}

	private void OnTransitionComplete()
	{
		if (TransitionToUse != null)
		{
			// Removing the handler stops later triggers of the shared transition from reaching
			// this operation.
			TransitionToUse.OnComplete -= OnTransitionComplete;
		}
		Complete();
	}
}
