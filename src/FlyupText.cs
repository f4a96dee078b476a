/*
 * Places text at a position and tweens it upward by Distance over Duration seconds with ease-out.
 * It destroys the object when the tween ends.
 */
using Holoville.HOTween;
using UnityEngine;

public class FlyupText : MonoBehaviour
{
	public tk2dTextMesh Text;
	public float Distance = 100f;
	public float Duration = 1.5f;

	public void Fire(string text, Vector3 position)
	{
		// Falls back to a child text mesh when none is assigned.
		tk2dTextMesh mesh = Text != null ? Text : GetComponentInChildren<tk2dTextMesh>();
		if (mesh != null)
		{
			mesh.text = text;
		}
		transform.position = position;
		HOTween.To(transform, Duration, new TweenParms().Prop("position", position + Vector3.up * Distance).Ease(EaseType.EaseOutQuad));
		Destroy(gameObject, Duration);
	}
}
