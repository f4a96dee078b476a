using Holoville.HOTween;
using UnityEngine;

// A frame over a symbol, a reel or a super symbol's reels: Origin is its top-left corner in the
// machine's content, Box its width and (downward, negative) height. Playing, it pulses.
public class Highlight : MonoBehaviour
{
	public Vector3 Origin;
	public Vector2 Box;

	private Tweener m_pulse;

	public void Play()
	{
		Stop();
		transform.localPosition = Origin;
		tk2dSlicedSprite frame = GetComponentInChildren<tk2dSlicedSprite>(true);
		if (frame != null)
		{
			frame.dimensions = new Vector2(Mathf.Abs(Box.x), Mathf.Abs(Box.y));
			frame.color = Color.white;
			m_pulse = HOTween.To(frame, 0.4f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 0.3f)).Loops(-1, LoopType.Yoyo));
		}
	}

	public void Stop()
	{
		if (m_pulse != null)
		{
			m_pulse.Kill();
			m_pulse = null;
		}
	}

	private void OnDestroy()
	{
		Stop();
	}
}
