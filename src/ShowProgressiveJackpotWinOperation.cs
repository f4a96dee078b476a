/*
 * Spawns the jackpot win animation for the tier, counts its credit display up to the current win
 * amount, and waits for the longer of the requested time and the animation's own duration. The
 * spawned object is destroyed on skip or completion.
 */
using System.Collections;
using UnityEngine;

public class ShowProgressiveJackpotWinOperation : MachineViewOperation
{
	private GameObject m_instance;

	public ShowProgressiveJackpotWinOperation(SimpleMachineView view, string jackpotTier, float durationSeconds)
		: base(view)
	{
		// Null becomes empty, which selects the mini animation below.
		JackpotTier = jackpotTier ?? string.Empty;
		DurationSeconds = durationSeconds;
		Skippable = false;
		SkipBlock = true;
	}

	public string JackpotTier { get; private set; }
	public float DurationSeconds { get; private set; }

	protected override IEnumerator Process()
	{
		SimpleMachineRoot root = View.Root;
		// "Grand" is checked before "Major", and anything else gets the mini animation. Example:
		// "MajorJackpot" picks the major one.
		SimpleMachineRoot.WinAnimation animation = JackpotTier.Contains("Grand") ? root.GrandJackpotWinAnimation : JackpotTier.Contains("Major") ? root.MajorJackpotWinAnimation : root.MiniJackpotWinAnimation;
		if (animation == null || animation.Prefab == null)
		{
			yield break;
		}
		m_instance = Util.InstantiateOnParent(animation.Prefab, View.transform);
		CreditAmountTarget target = m_instance.GetComponentInChildren<CreditAmountTarget>();
		if (target != null)
		{
			// Counts the display up to the current win amount over DurationSeconds.
			target.Increment(View.Root.UI.CurrentSlotMachineUI.WinAmount, false, DurationSeconds);
		}
		// Example: a requested 3 s and an animation of 5 s give a 5 s wait.
		float seconds = Mathf.Max(DurationSeconds, animation.Duration);
		if (seconds > 0f)
		{
			yield return new WaitForSeconds(seconds);
		}
	}

	/// <summary>
	/// Destroys the spawned animation and clears the reference, so a second call does nothing.
	/// </summary>
	protected override void OnSkippedOrCompleted()
	{
		if (m_instance != null)
		{
			Object.Destroy(m_instance);
			m_instance = null;
		}
	}
}
