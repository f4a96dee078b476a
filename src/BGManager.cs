using Holoville.HOTween;
using UnityEngine;

// A machine's background: the effects that wins spawn, the background animations and transition sounds, and the background audio that GameLogic ducks and fades by message.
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

	public AudioSource BGAudio;
	public float DuckedVolume = 0.3f;

	private Tweener volumeTween;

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
