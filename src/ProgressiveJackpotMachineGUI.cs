using System;
using Holoville.HOTween;
using UnityEngine;

// The progressive jackpot panel of a machine: the jackpot amount, and the win celebration shown for a while when it is hit.
public class ProgressiveJackpotMachineGUI : MonoBehaviour
{
	public tk2dTextMesh JackpotAmount;
	public GameObject JackpotWin;
	public float WinShowTime = 3f;

	public Engine.SlotConfig Config { get; private set; }

	public void Init(Engine.SlotConfig config)
	{
		Config = config;
		if (JackpotWin != null)
		{
			JackpotWin.SetActive(false);
		}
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
		if (JackpotWin != null)
		{
			JackpotWin.SetActive(true);
		}
		Sequence seq = new Sequence();
		seq.AppendInterval(WinShowTime);
		seq.AppendCallback(() =>
		{
			if (onComplete != null)
			{
				onComplete();
			}
		});
		seq.Play();
	}

	public void HideProgressiveJackpotWin(Action onComplete)
	{
		if (JackpotWin != null)
		{
			JackpotWin.SetActive(false);
		}
		if (onComplete != null)
		{
			onComplete();
		}
	}
}
