// Stand-in for 2D Toolkit: a toggle button, flipping its state on each click of its UI item.
using UnityEngine;

public class tk2dUIToggleButton : MonoBehaviour
{
	public tk2dUIItem uiItem;
	[SerializeField]
	private bool isOn;

	public bool IsOn
	{
		get { return isOn; }
		set { isOn = value; }
	}

	void OnEnable()
	{
		if (uiItem == null)
		{
			uiItem = GetComponent<tk2dUIItem>();
		}
		if (uiItem != null)
		{
			uiItem.OnClick += Toggle;
		}
	}

	void OnDisable()
	{
		if (uiItem != null)
		{
			uiItem.OnClick -= Toggle;
		}
	}

	private void Toggle()
	{
		isOn = !isOn;
	}
}
