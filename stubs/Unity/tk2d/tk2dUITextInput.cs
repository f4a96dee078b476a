// Stand-in for 2D Toolkit: a text input field, keeping its text and whether it has the focus.
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	[SerializeField]
	private string text = "";
	private bool isSelected;

	public string Text
	{
		get { return text; }
		set { text = value ?? ""; }
	}

	public void SetFocus(bool focus)
	{
		isSelected = focus;
	}

	public void InputDeselected()
	{
		SetFocus(false);
	}
}
