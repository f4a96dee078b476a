using UnityEngine;

// The win amount that pops over the win box and flies into the credits; in turbo spins its pop plays twice as fast.
public class WinAmountSymbol : MonoBehaviour
{
	public tk2dTextMesh TextField;

	public tk2dTextMesh GetTextField()
	{
		if (TextField == null)
		{
			TextField = GetComponentInChildren<tk2dTextMesh>(true);
		}
		return TextField;
	}

	public void Init(bool turboSpin)
	{
		tk2dTextMesh text = GetTextField();
		if (text != null)
		{
			text.gameObject.SetActive(true);
			text.color = new Color(text.color.r, text.color.g, text.color.b, 1f);
		}
		tk2dSpriteAnimator pop = GetComponentInChildren<tk2dSpriteAnimator>(true);
		if (pop != null && pop.Library != null && pop.Library.clips.Length > 0)
		{
			tk2dSpriteAnimationClip clip = pop.Library.clips[0];
			pop.Play(clip, 0f, clip.fps * (turboSpin ? 2f : 1f));
		}
	}
}
