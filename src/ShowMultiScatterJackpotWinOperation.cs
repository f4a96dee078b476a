/*
 * Plays the jackpot win effect for a multi-scatter jackpot. It picks the jackpot module whose
 * configured match count equals the result's match count, plays that module's sound or the default
 * jackpot sound, and builds a HOTween sequence. The sequence blinks the module's reward text,
 * flashes the win graphic at the module's height, and turns the glow off at the end. Complete is
 * called right after the sequence starts, so the operation does not wait for the animation to
 * finish.
 */
using System.Collections;
using Engine;
using Holoville.HOTween;
using UnityEngine;

public class ShowMultiScatterJackpotWinOperation : MachineViewOperation
{
	/// <summary>
	/// The loops below use the literal values 3 and 0.25 rather than these constants, so changing a
	/// constant alone does not change the timing.
	/// </summary>
	private const float JACKPOT_TEXT_BLINK_SPEED = 0.25f;

	private const int NUM_OF_JACKPOT_TEXT_BLINKS = 3;

	private const int NUM_OF_JACKPOT_ANIM_ITERATIONS = 3;

	private MultiScatterJackpotFeatureView FeatureView { get; set; }

	private MultiScatterJackpotResult JackpotResult { get; set; }

	private MultiScatterJackpotConfig JackpotConfig { get; set; }

	public ShowMultiScatterJackpotWinOperation(SimpleMachineView view, MultiScatterJackpotFeatureView featureView, MultiScatterJackpotResult jackpotResult, MultiScatterJackpotConfig jackpotConfig)
		: base(view)
	{
		base.Skippable = false;
		base.SkipBlock = true;
		base.AutoComplete = false;
		FeatureView = featureView;
		JackpotResult = jackpotResult;
		JackpotConfig = jackpotConfig;
	}

	protected override IEnumerator Process()
	{
		if (FeatureView == null || JackpotResult == null || JackpotConfig == null)
		{
			Debug.LogWarning("ShowMultiScatterJackpotWinOperation has null passed in on one of these: FeatureView, JackpotResult, JackpotConfig");
			Complete();
			yield break;
		}
		// Defaults to module 0 when no match count matches. For example, with MatchCounts {3, 4,
		// 5} and a MatchCount of 4, index 1 is chosen.
		int jackpotViewIndexToAnimate = 0;
		// The loop runs to the number of Jackpots but indexes MatchCounts, so MatchCounts needs at
		// least as many entries.
		for (int i = 0; i < JackpotConfig.Jackpots.Count; i++)
		{
			if (JackpotResult.MatchCount == JackpotConfig.MatchCounts[i])
			{
				jackpotViewIndexToAnimate = i;
				break;
			}
		}
		if (FeatureView.JackpotModules == null || FeatureView.JackpotModules.Count <= 0)
		{
			Debug.LogWarning("JackpotModules are not linked in the prefab.");
			Complete();
			yield break;
		}
		// The chosen index must be within the JackpotModules list; only an empty list is checked
		// for.
		tk2dTextMesh jackpotText = FeatureView.JackpotModules[jackpotViewIndexToAnimate].RewardText;
		if (FeatureView.JackpotModules[jackpotViewIndexToAnimate].Sound != null)
		{
			SlotsAudioManager.Instance.Play(FeatureView.JackpotModules[jackpotViewIndexToAnimate].Sound);
		}
		else
		{
			base.View.Root.Sound.Play(Sound.Jackpot);
		}
		if (FeatureView.WinGraphic != null && FeatureView.JackpotModuleGlowVFX != null)
		{
			Sequence jackpotAnimationSequence = new Sequence();
			FeatureView.JackpotModuleGlowVFX.SetActive(true);
			// Only the glow's y position is moved, to the chosen module's row. Its x and z
			// positions are kept.
			FeatureView.JackpotModuleGlowVFX.transform.localPosition = new Vector3(FeatureView.JackpotModuleGlowVFX.transform.localPosition.x, FeatureView.JackpotModules[jackpotViewIndexToAnimate].transform.localPosition.y, FeatureView.JackpotModuleGlowVFX.transform.localPosition.z);
			// Each of the 3 rounds runs 3 text blinks of 0.5 seconds each, then a 0.5 second flash
			// of the win graphic. That is 2 seconds per round and 6 seconds in all, or 1.5 seconds
			// when text blinking is disabled.
			for (int iteration = 0; iteration < 3; iteration++)
			{
				if (!FeatureView.DisableWinTextBlinkOnWin)
				{
					for (int blink = 0; blink < 3; blink++)
					{
						jackpotAnimationSequence.AppendCallback(delegate
						{
							jackpotText.transform.gameObject.SetActive(true);
						});
						jackpotAnimationSequence.AppendInterval(0.25f);
						jackpotAnimationSequence.AppendCallback(delegate
						{
							jackpotText.transform.gameObject.SetActive(false);
						});
						jackpotAnimationSequence.AppendInterval(0.25f);
					}
				}
				jackpotAnimationSequence.AppendCallback(delegate
				{
					FeatureView.WinGraphic.SetActive(true);
					FeatureView.WinGraphic.transform.localPosition = new Vector3(FeatureView.WinGraphic.transform.localPosition.x, FeatureView.JackpotModules[jackpotViewIndexToAnimate].transform.localPosition.y, FeatureView.WinGraphic.transform.localPosition.z);
				});
				jackpotAnimationSequence.AppendInterval(0.25f);
				jackpotAnimationSequence.AppendCallback(delegate
				{
					FeatureView.WinGraphic.SetActive(false);
				});
				jackpotAnimationSequence.AppendInterval(0.25f);
				// Each round ends with the reward text visible, so the text stays shown after the
				// last blink.
				jackpotAnimationSequence.AppendCallback(delegate
				{
					jackpotText.gameObject.SetActive(true);
				});
			}
			jackpotAnimationSequence.AppendCallback(delegate
			{
				FeatureView.JackpotModuleGlowVFX.SetActive(false);
			});
			jackpotAnimationSequence.Play();
		}
		else
		{
			Debug.Log("No jackpot win effects playing because WinGraphic and JackpotModuleGlowVFX is not linked properly!");
		}
		Complete();
	}
}
