/*
 * Appends info to the object's GUIText as a new line, with no leading newline when the text is
 * empty.
 */
using UnityEngine;

public class GameConfigTracker : MonoBehaviour
{
	public void addExtraInfo(string info)
	{
		GUIText text = GetComponent<GUIText>();
		if (text != null)
		{
			text.text = string.IsNullOrEmpty(text.text) ? info : text.text + "\n" + info;
		}
	}
}
