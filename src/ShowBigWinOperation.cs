/*
 * Shows the big, mega or ultra win celebration after a spin and starts the credit count-up when it
 * ends. The constructor works out the win-to-bet ratio and picks a tier and its duration. Process
 * then plays the animation, either through the root's "EnterBigWin" transition or as a plain
 * instance it times itself. Skip shortens whichever path is running. OnSkippedOrCompleted starts
 * the credit animation and destroys the instance that Process or the transition callback stored in
 * m_animationInstance.
 */
using System;
using System.Collections;
using System.Linq;
using Engine;
using UnityEngine;

public class ShowBigWinOperation : MachineViewOperation
{
	/// <summary>
	/// Stays null when no tier applies or the chosen tier has no prefab; Process then completes at
	/// once.
	/// </summary>
	public readonly SimpleMachineRoot.WinAnimation AnimationToUse;

	/// <summary>
	/// Win divided by bet; left at 0 when the bet is not positive, so it then passes the threshold
	/// only if BigWinThreshold is 0 or less.
	/// </summary>
	private readonly double m_winRatio;

	/// <summary>
	/// Set by Process or by the transition step's callback; Skip does nothing until it is set.
	/// </summary>
	private GameObject m_animationInstance;

	private bool m_isSkipped;

	private SimpleTransition m_transitionToUse;

	/// <summary>
	/// Read on each pass of Process's wait loop, so moving it forward in Skip cuts the wait short.
	/// </summary>
	private DateTime m_endAnimationTime;

	private readonly float m_creditRollupDuration;

	public bool ShouldShow { get; private set; }

	public float AnimationDuration { get; private set; }

	public ShowBigWinOperation(SimpleMachineView view, Winning winJackpot = null, double? creditOverrideAmount = null)
		: base(view)
	{
		base.Skippable = false;
		base.SkipBlock = true;
		base.AutoComplete = false;
		if (base.View.Machine.Config == null || base.View.LastSpinResult.Spin == null)
		{
			return;
		}
		// An override amount replaces the spin's award, and a jackpot payout is taken off so only
		// the non-jackpot part sets the tier. For example, 1,200 awarded with a 1,000 jackpot and
		// a bet of 10 gives a ratio of 20.
		double winAmount = base.View.LastSpinResult.Spin.GetCreditsAwarded();
		if (creditOverrideAmount.HasValue)
		{
			winAmount = creditOverrideAmount.Value;
		}
		if (winJackpot != null)
		{
			winAmount -= winJackpot.Payout.Amount;
		}
		double betAmount = base.View.LastSpinResult.Spin.BetAmount;
		if (betAmount > 0.0)
		{
			m_winRatio = winAmount / betAmount;
			m_creditRollupDuration = BaseMachineSpecificUI.GetRollupSecondsForMultiplier(m_winRatio, view.Machine.Config);
		}
		// Tiers are tested from highest to lowest, and a tier whose prefab is missing falls
		// through to the next lower one.
		if (m_winRatio >= base.View.Machine.Config.BigWinThreshold)
		{
			ShouldShow = true;
			if (m_winRatio >= base.View.Machine.Config.UltraWinThreshold && base.View.Root.UltraWinAnimation.Prefab != null)
			{
				AnimationToUse = base.View.Root.UltraWinAnimation;
				if (base.View.Machine.Config.UltraWinDurationOverride > 0f)
				{
					m_creditRollupDuration = base.View.Machine.Config.UltraWinDurationOverride;
				}
			}
			else if (m_winRatio >= base.View.Machine.Config.MegaWinThreshold && base.View.Root.MegaWinAnimation.Prefab != null)
			{
				AnimationToUse = base.View.Root.MegaWinAnimation;
				if (base.View.Machine.Config.MegaWinDurationOverride > 0f)
				{
					m_creditRollupDuration = base.View.Machine.Config.MegaWinDurationOverride;
				}
			}
			else if (m_winRatio >= base.View.Machine.Config.BigWinThreshold && base.View.Root.BigWinAnimation.Prefab != null)
			{
				// The big-win animation length follows the ratio, capped at 10 seconds or at the
				// UX config's BigWinMaxDuration. A ratio of 7 gives 7 seconds and a ratio of 50
				// gives 10. A positive BigWinDurationOverride replaces both values.
				float maxDuration = 10f;
				UXConfig config = PlatformConstants.GetConfig<UXConfig>();
				if (config != null && config.BigWinMaxDuration > 0f)
				{
					maxDuration = config.BigWinMaxDuration;
				}
				if (m_winRatio > maxDuration)
				{
					base.View.Root.BigWinAnimation.Duration = maxDuration;
				}
				else
				{
					base.View.Root.BigWinAnimation.Duration = (float)m_winRatio;
				}
				AnimationToUse = base.View.Root.BigWinAnimation;
				if (base.View.Machine.Config.BigWinDurationOverride > 0f)
				{
					m_creditRollupDuration = base.View.Machine.Config.BigWinDurationOverride;
					base.View.Root.BigWinAnimation.Duration = m_creditRollupDuration;
				}
			}
			if (AnimationToUse != null)
			{
				// A rollup time adds one second of margin, so a rollup of 4 gives 5 seconds.
				// Without a rollup time, the tier's own Duration is used.
				AnimationDuration = ((m_creditRollupDuration > 0f) ? (m_creditRollupDuration + 1f) : AnimationToUse.Duration);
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
		if (AnimationToUse == null)
		{
			Complete();
			yield break;
		}
		base.View.Root.ResetMusicIdle();
		base.View.Root.MuteCurrentMusic();
		// The second argument depends on AnimationDuration, so the music timing follows the chosen
		// tier's length.
		base.View.Root.StartFadeInCurrentMusic(2f, AnimationDuration - 1.5f);
		m_transitionToUse = base.View.Root.FindTransition("EnterBigWin", false);
		if (m_transitionToUse != null)
		{
			// Only swappable steps get the tier's prefab, parent and duration. Handlers are added
			// to the steps of a transition that the root holds.
			foreach (SimpleTransition.TransitionStep step in from s in m_transitionToUse.Steps
				where s.Swappable
				select s)
			{
				step.PrefabToSpawn = new GameObject[1] { AnimationToUse.Prefab };
				step.Parent = base.View.transform;
				step.DurationSeconds = AnimationDuration;
				// The spawned instance is stored here so that Skip can act and
				// OnSkippedOrCompleted can destroy it.
				step.OnExecute += delegate(SimpleTransition.TransitionStepOperation t)
				{
					if (t.SpawnedInstance != null)
					{
						TrySetCreditTarget(t.SpawnedInstance);
						m_animationInstance = t.SpawnedInstance;
					}
				};
			}
			m_transitionToUse.OnComplete += OnTransitionComplete;
			// On this path the operation completes through OnTransitionComplete, not at the end of
			// Process.
			m_transitionToUse.Trigger();
			yield break;
		}
		// Without a transition, Process waits on the clock until m_endAnimationTime and then
		// completes.
		m_animationInstance = Util.InstantiateOnParent(AnimationToUse.Prefab, base.View.transform);
		TrySetCreditTarget(m_animationInstance);
		if (AnimationDuration > 0f)
		{
			m_endAnimationTime = DateTime.Now + TimeSpan.FromSeconds(AnimationDuration);
			while (DateTime.Now < m_endAnimationTime)
			{
				yield return null;
			}
		}
		Complete();
	}

	public override bool Skip()
	{
		// Only the first call acts, and only once an animation instance exists. The method returns
		// false in every case.
		if (m_isSkipped || m_animationInstance == null)
		{
			return false;
		}
		m_isSkipped = true;
		m_endAnimationTime = DateTime.Now + TimeSpan.FromSeconds(1.0);
		// With a transition, the skip is delayed by 1 second, or by the full AnimationDuration
		// when the UX config sets UnskippableBigWins.
		if (m_transitionToUse != null)
		{
			UXConfig config = PlatformConstants.GetConfig<UXConfig>();
			if (config != null)
			{
				if (config.UnskippableBigWins)
				{
					UnityRunner.Instance.StartCoroutine(DelayedSkip(AnimationDuration));
				}
				else
				{
					UnityRunner.Instance.StartCoroutine(DelayedSkip(1f));
				}
			}
			else
			{
				UnityRunner.Instance.StartCoroutine(DelayedSkip(1f));
			}
		}
		return false;
	}

	private IEnumerator DelayedSkip(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (m_transitionToUse != null)
		{
			m_transitionToUse.Skip();
		}
	}

	protected override void OnSkippedOrCompleted()
	{
		base.View.Root.ResetMusicIdle();
		if (base.View.LastSpinResult.Spin != null)
		{
			// Uses the spin's full award, without the override or the jackpot deduction applied in
			// the constructor.
			base.View.Root.UI.CurrentSlotMachineUI.StartUpdateCreditsAnimations(base.View.LastSpinResult.Spin.GetCreditsAwarded(), base.View.IsSecondaryMachine());
		}
		m_transitionToUse = null;
		// Unity's == treats a destroyed object as null, so this also skips instances that are
		// already gone.
		if (!(m_animationInstance == null))
		{
			UnityEngine.Object.Destroy(m_animationInstance);
			m_animationInstance = null;
		}
	}

	private void OnTransitionComplete()
	{
		base.View.Root.StartFadeMusic();
		if (m_transitionToUse != null)
		{
			// Removing the handler keeps a later trigger of the same transition from calling
			// Complete on this finished operation.
			m_transitionToUse.OnComplete -= OnTransitionComplete;
		}
		Complete();
	}

	private void TrySetCreditTarget(GameObject instance)
	{
		CreditAmountTarget creditTarget = instance.GetComponentInChildren<CreditAmountTarget>();
		double creditsAwarded = base.View.LastSpinResult.Spin.GetCreditsAwarded();
		// The ratio is recomputed from the full award, so the rollup time can differ from
		// m_creditRollupDuration. A rollup of about 0 falls back to 60% of the animation's
		// Duration, for example 6 seconds of a 10 second animation.
		double winRatio = creditsAwarded / base.View.LastSpinResult.Spin.BetAmount;
		float rollupSeconds = BaseMachineSpecificUI.GetRollupSecondsForMultiplier(winRatio, base.View.Machine.Config);
		if (Mathf.Approximately(rollupSeconds, 0f))
		{
			rollupSeconds = AnimationToUse.Duration * 0.6f;
		}
		if (creditTarget != null)
		{
			creditTarget.Increment(creditsAwarded, false, rollupSeconds);
		}
	}
}
