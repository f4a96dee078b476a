/*
 * Init hides the banner and shows the grand jackpot stored on the user for this config's name,
 * defaulting to 0. Showing and hiding both go through ScaleBanner, which tweens the banner for
 * half a second between a tenth of full size and full size, overshooting as it grows.
 */
using System;
using Engine;
using Holoville.HOTween;
using UnityEngine;

// The machine's grand jackpot counter, and the banner that pops up when the jackpot is won.
public class ProgressiveJackpotMachineGUI : MonoBehaviour
{
	public tk2dTextMesh JackpotAmount;
	public GameObject WinBanner;

	public void Init(SlotConfig config)
	{
		if (WinBanner != null)
		{
			WinBanner.SetActive(false);
		}
		UpdateJackpot(UserManager.Instance.User.GetJackpot(config.Name, "GrandJackpot", 0));
	}

	public void SetActive(bool active)
	{
		gameObject.SetActive(active);
	}

	public void UpdateJackpot(double amount)
	{
		if (JackpotAmount != null)
		{
			JackpotAmount.text = string.Format("{0:n0}", amount);
			JackpotAmount.Commit();
		}
	}

	public void ShowProgressiveJackpotWin(Action onComplete)
	{
		ScaleBanner(true, onComplete);
	}

	public void HideProgressiveJackpotWin(Action onComplete)
	{
		ScaleBanner(false, onComplete);
	}

	private void ScaleBanner(bool show, Action onComplete)
	{
		if (WinBanner == null)
		{
			// Without a banner the callback still runs at once, so the caller's sequence keeps
			// moving.
			if (onComplete != null)
			{
				onComplete();
			}
			return;
		}
		// The banner is activated even when hiding so the shrink can be seen; its final active
		// state is set when the tween completes.
		WinBanner.SetActive(true);
		WinBanner.transform.localScale = show ? new Vector3(0.1f, 0.1f, 1f) : Vector3.one;
		HOTween.To(WinBanner.transform, 0.5f, new TweenParms().Prop("localScale", show ? Vector3.one : new Vector3(0.1f, 0.1f, 1f))
			.Ease(show ? EaseType.EaseOutBack : EaseType.EaseInBack)
			.OnComplete(() =>
			{
				WinBanner.SetActive(show);
				if (onComplete != null)
				{
					onComplete();
				}
			}));
	}
}
