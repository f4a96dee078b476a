using Holoville.HOTween;
using UnityEngine;

// A machine's background: the effects that wins spawn, the background animations and transition sounds, the pick shown
// before the free spins, and the background audio that GameLogic ducks and fades by message.
public class BGManager : MonoBehaviour
{
	public GameObject[] AnimationCancelPrefabs;
	public GameObject[] StandardWinPrefabs;
	public GameObject[] BigWinPrefabs;
	public GameObject[] MegaWinPrefabs;
	public GameObject[] EpicWinPrefabs;
	public GameObject[] FiveOfAKindWinPrefabs;
	public GameObject[] BonusWinPrefabs;

	public string WinBGAnimation;
	public string BigWinBGAnimation;
	public string ShiftingBGAnimation;
	public string FreeSpinTransitionSound;
	public string BonusTransitionSound;

	public TempleGatesFreespinTransition FreeSpinTransition;

	public AudioSource BGAudio;
	public float DuckedVolume = 0.3f;

	private Tweener volumeTween;

	// The free spins' transition waits for the player's pick of a gate, which shows the reward (none to pick: it goes on).
	void ShowFreeSpinTransition(TransitionDialog dialog)
	{
		if (FreeSpinTransition == null || !(dialog is PickRewardTransitionDialog))
		{
			dialog.RaiseComplete();
			return;
		}
		FreeSpinTransition.gameObject.SetActive(true);
		FreeSpinTransition.Init((PickRewardTransitionDialog)dialog);
	}

	void HideTransition()
	{
		if (FreeSpinTransition != null)
		{
			FreeSpinTransition.gameObject.SetActive(false);
		}
	}

	// Lowers the background audio while something else plays for that long, then brings it back.
	void DuckBGAudio(float time)
	{
		if (BGAudio == null)
		{
			return;
		}
		KillVolumeTween();
		BGAudio.volume = DuckedVolume;
		volumeTween = HOTween.To(BGAudio, 0.5f, new TweenParms().Prop("volume", 1f).Delay(time));
	}

	void FadeBGAudioToZero(float time)
	{
		FadeTo(0f, time);
	}

	void FadeBGAudioToOne(float time)
	{
		FadeTo(1f, time);
	}

	private void FadeTo(float volume, float time)
	{
		if (BGAudio != null)
		{
			KillVolumeTween();
			volumeTween = HOTween.To(BGAudio, time, new TweenParms().Prop("volume", volume));
		}
	}

	private void KillVolumeTween()
	{
		if (volumeTween != null)
		{
			volumeTween.Kill();
			volumeTween = null;
		}
	}
}
