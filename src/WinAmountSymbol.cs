using Holoville.HOTween;
using UnityEngine;

// The win amount that pops out of the win box and flies to the credits.
public class WinAmountSymbol : MonoBehaviour
{
	public tk2dTextMesh TextField;

	public tk2dTextMesh GetTextField()
	{
		return TextField != null ? TextField : GetComponentInChildren<tk2dTextMesh>(true);
	}

	// Fades the amount in, twice as fast on turbo spins.
	public void Init(bool turbo)
	{
		tk2dTextMesh text = GetTextField();
		if (text == null)
		{
			return;
		}
		Color c = text.color;
		text.color = new Color(c.r, c.g, c.b, 0f);
		Color c2 = text.color2;
		text.color2 = new Color(c2.r, c2.g, c2.b, 0f);
		float time = turbo ? 0.1f : 0.2f;
		HOTween.To(text, time, new TweenParms().Prop("color", new Color(c.r, c.g, c.b, 1f)));
		HOTween.To(text, time, new TweenParms().Prop("color2", new Color(c2.r, c2.g, c2.b, 1f)));
	}
}
