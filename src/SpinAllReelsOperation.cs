/*
 * Starts every reel spinning in turn, with an optional delay between reels and an optional ramp up
 * from a tenth of the target speed. A skip ends the stagger: Process starts the remaining reels
 * with no waits or ramps, and Skip itself starts any reel not yet spinning. OnReelSpun runs for
 * each reel started.
 */
using System;
using System.Collections;
using UnityEngine;

public class SpinAllReelsOperation : MachineViewOperation
{
	private readonly float m_speed;
	private readonly float m_acceleration;
	private readonly float m_delayBetweenReels;
	private bool m_skipped;

	public SpinAllReelsOperation(SimpleMachineView view, float speed, float acceleration, float delayBetweenReels)
		: base(view)
	{
		m_speed = speed;
		m_acceleration = acceleration;
		m_delayBetweenReels = delayBetweenReels;
		Skippable = true;
	}

	public bool DisableSound { get; set; }

	public Action<SimpleReelView> OnReelSpun { get; set; }

	protected override IEnumerator Process()
	{
		View.KillSymbolTintTweens();
		if (!DisableSound && View.Root != null && View.Root.Sound != null)
		{
			View.Root.Sound.Play(Sound.ReelSpin);
		}
		for (int i = 0; i < View.Reels.Count; i++)
		{
			SimpleReelView reel = View.Reels[i];
			if (m_acceleration > 0f && !m_skipped)
			{
				reel.Spin(m_speed * 0.1f, View.LastSpinResult != null ? View.LastSpinResult.Spin : null);
				// With speed 20 and acceleration 40, the reel starts at 2 and is scaled by ten
				// back up to 20 over 0.5 s.
				reel.ScaleSpeedSmooth(10f, m_speed / m_acceleration);
			}
			else
			{
				reel.Spin(m_speed, View.LastSpinResult != null ? View.LastSpinResult.Spin : null);
			}
			if (OnReelSpun != null)
			{
				OnReelSpun(reel);
			}
			// There is no wait after the last reel, so the operation ends as soon as that reel
			// starts.
			if (m_delayBetweenReels > 0f && !m_skipped && i < View.Reels.Count - 1)
			{
				yield return new WaitForSeconds(m_delayBetweenReels);
			}
		}
	}

	public override bool Skip()
	{
		if (!Skippable || IsDone)
		{
			return false;
		}
		m_skipped = true;
		foreach (SimpleReelView reel in View.Reels)
		{
			if (!reel.IsSpinning)
			{
				reel.Spin(m_speed, View.LastSpinResult != null ? View.LastSpinResult.Spin : null);
				if (OnReelSpun != null)
				{
					OnReelSpun(reel);
				}
			}
		}
		return base.Skip();
	}
}
