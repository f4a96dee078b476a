using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

// The machine UI of a mission: the player's energy, the spin button blocker, and the mission's success and failure effects.
public class MissionMachineSpecificUI : BaseMachineSpecificUI
{
	public GameObject SpinButtonBlocker;
	public tk2dTextMesh EnergyText;
	public GameObject MissionCompletionVFX;
	public GameObject MissionFailureVFX;
	public GameObject KeepSpinningText;
	public float KeepSpinningTextTime = 3f;
	public List<tk2dSprite> FadeOutOverlays;
	public float FadeOutTime = 0.5f;

	public override string GetType()
	{
		return "Mission";
	}

	public void UpdateSecondaryResource()
	{
		if (EnergyText != null)
		{
			EnergyText.text = string.Format("{0:N0}", UserManager.Instance.User.GetResource("Energy").Count);
		}
		UpdateCredits(UserManager.Instance.User.Credits, true, false);
	}

	public void FireMissionCompletionVFX()
	{
		if (MissionCompletionVFX != null)
		{
			Util.InstantiateOnParent(MissionCompletionVFX, transform);
		}
	}

	public void FireMissionFailureVFX()
	{
		if (MissionFailureVFX != null)
		{
			Util.InstantiateOnParent(MissionFailureVFX, transform);
		}
	}

	// Shown while the free spins that end the mission play out.
	public void ShowMissionKeepSpinningText()
	{
		if (KeepSpinningText == null)
		{
			return;
		}
		KeepSpinningText.SetActive(true);
		Sequence seq = new Sequence();
		seq.AppendInterval(KeepSpinningTextTime);
		seq.AppendCallback(() =>
		{
			if (KeepSpinningText != null)
			{
				KeepSpinningText.SetActive(false);
			}
		});
		seq.Play();
	}

	public IEnumerator BeginFadeOut(float fadeOutTime)
	{
		if (FadeOutOverlays != null)
		{
			foreach (tk2dSprite overlay in FadeOutOverlays)
			{
				overlay.gameObject.SetActive(true);
				HOTween.To(overlay, fadeOutTime, new TweenParms().Prop("color", Color.black).Ease(EaseType.Linear));
			}
		}
		float startVolume = AudioListener.volume;
		for (float t = 0f; t < fadeOutTime; t += Time.deltaTime)
		{
			AudioListener.volume = startVolume * (1f - t / fadeOutTime);
			yield return null;
		}
		yield return new WaitForSeconds(0.1f);
		AudioListener.volume = startVolume;
	}
}
