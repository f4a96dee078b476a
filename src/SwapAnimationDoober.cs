using Holoville.HOTween;
using UnityEngine;

// Flies to the symbol about to be swapped, arriving as it flashes 1.5 s later, and goes.
public class SwapAnimationDoober : MonoBehaviour
{
	public void SetTarget(Vector3 target)
	{
		HOTween.To(transform, 1.5f, new TweenParms().Prop("position", target).Ease(EaseType.EaseInOutSine).OnComplete(() =>
		{
			if (this != null)
			{
				Destroy(gameObject);
			}
		}));
	}
}
