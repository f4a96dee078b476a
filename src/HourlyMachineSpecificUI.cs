using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class HourlyMachineSpecificUI : BaseMachineSpecificUI
{
	public CountdownTimer SessionTimer;
	public tk2dUIItem UnlockBonusSessionButton;
	public tk2dTextMesh UpgradeResource;
	public tk2dUIItem LobbyButton;
	public List<tk2dSprite> FadeOutOverlays;
	public float FadeOutTime = 0.5f;

	public override string GetType()
	{
		return "Hourly";
	}

	public override void Init()
	{
		base.Init();
		LobbyButton.OnUp += UI.GotoLobby;
		// A level reached on the session's free spins grants credits that no spin takes or pays: they show with its dialog.
		UI.OnLevelUpDialogClosed += UpdateResources;
	}

	private void OnDisable()
	{
		UI.OnLevelUpDialogClosed -= UpdateResources;
	}

	public void UpdateResources()
	{
		UpdateCredits(UserManager.Instance.User.Credits, true, false);
	}

	// The upgrade tokens show beside the credits and change with them: when the machine opens and after each spin.
	public override void UpdateCredits(double value, bool instant = false, bool UseBetAmount = false)
	{
		base.UpdateCredits(value, instant, UseBetAmount);
		if (UpgradeResource != null)
		{
			UpgradeResource.text = UserManager.Instance.User.GetResource("UpgradeTokens").Count.ToString();
		}
	}

	// Once the spin has settled the counters show the player's credits and tokens: the session's free spins' wins.
	public override void CompleteUpdateCredits()
	{
		base.CompleteUpdateCredits();
		UpdateResources();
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
