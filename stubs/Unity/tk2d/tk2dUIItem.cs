// Stand-in for 2D Toolkit: a touchable UI item; SimulateClick (the host's click) raises its press, click and release events; SimulateDown and SimulateUp a press held between them (the host's hold).
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action<tk2dUIItem> OnClickUIItem;
	public event Action OnRelease;

	public void ClearEvents()
	{
		OnDown = null;
		OnUp = null;
		OnClick = null;
		OnClickUIItem = null;
		OnRelease = null;
	}

	// A press and a release over the item; an item that is disabled or inactive takes no touch.
	public void SimulateClick()
	{
		if (!isActiveAndEnabled)
		{
			return;
		}
		SimulateDown();
		SimulateUp();
	}

	// The press alone: the touch stays on the item until SimulateUp.
	public void SimulateDown()
	{
		if (OnDown != null)
		{
			OnDown();
		}
	}

	// The release over the item that ends a press: its up, click and release events.
	public void SimulateUp()
	{
		if (OnUp != null)
		{
			OnUp();
		}
		if (OnClick != null)
		{
			OnClick();
		}
		if (OnClickUIItem != null)
		{
			OnClickUIItem(this);
		}
		if (OnRelease != null)
		{
			OnRelease();
		}
	}
}
