using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

// The machine UI of a mission: the player's energy beside the credits, a blocker over the spin button,
// the effects of a completed or failed mission, and the fade back out to the mission lobby.
public class MissionMachineSpecificUI : BaseMachineSpecificUI
{
	public tk2dTextMesh SecondaryResource;
	public GameObject SpinButtonBlocker;
	public GameObject MissionCompletionVFX;
	public GameObject MissionFailureVFX;
	public GameObject KeepSpinningText;
	public List<tk2dSprite> FadeOutOverlays;
	public float FadeOutTime = 0.5f;

	public void UpdateSecondaryResource()
	{
		if (SecondaryResource != null)
		{
			SecondaryResource.text = UserManager.Instance.User.GetResource("Energy").Count.ToString();
			SecondaryResource.Commit();
		}
		UpdateCredits(UserManager.Instance.User.Credits, true, false);
	}

	// The mission is decided but free spins are left: they are played out first.
	public void ShowMissionKeepSpinningText()
	{
		if (KeepSpinningText != null)
		{
			KeepSpinningText.SetActive(true);
		}
	}

	public void FireMissionCompletionVFX()
	{
		Fire(MissionCompletionVFX);
	}

	public void FireMissionFailureVFX()
	{
		Fire(MissionFailureVFX);
	}

	private void Fire(GameObject vfx)
	{
		if (KeepSpinningText != null)
		{
			KeepSpinningText.SetActive(false);
		}
		if (vfx != null)
		{
			vfx.SetActive(false);
			vfx.SetActive(true);
		}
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
		yield return new WaitForSeconds(fadeOutTime);
	}
}
