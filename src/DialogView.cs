/*
 * Base for dialogs. Open activates the object, scales it up from zero and raises OnDialogOpen;
 * Close raises OnDialogClosed and destroys the object.
 */
using System;
using Holoville.HOTween;
using UnityEngine;

public class DialogView : MonoBehaviour
{
	public bool animateIn = true;
	public bool blockingDialog;

	public event Action OnDialogOpen;
	public event Action OnDialogClosed;

	private bool m_closed;

	public virtual void Open()
	{
		gameObject.SetActive(true);
		if (animateIn)
		{
			// The scene's scale is kept as the tween target, e.g. a scale of 1 grows from 0 to 1
			// over 0.3 s.
			Vector3 scale = transform.localScale;
			transform.localScale = Vector3.zero;
			HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", scale).Ease(EaseType.EaseOutBack));
		}
		if (OnDialogOpen != null)
		{
			OnDialogOpen();
		}
	}

	public virtual void Close()
	{
		// Repeated Close calls return here, so listeners hear of the close only once.
		if (m_closed)
		{
			return;
		}
		m_closed = true;
		if (OnDialogClosed != null)
		{
			OnDialogClosed();
		}
		Destroy(gameObject);
	}
}
