/*
 * Reads and sets the text of the first child text mesh, and sets the sprite of the first child
 * sprite; inactive children are included in both searches.
 */
using UnityEngine;

// A button with a label and a background sprite among its children.
public class GenericButton : MonoBehaviour
{
	/// <summary>
	/// Keeps the last requested sprite name even when no background sprite exists.
	/// </summary>
	private string m_backgroundId;

	public string ButtonText
	{
		get
		{
			tk2dTextMesh label = GetComponentInChildren<tk2dTextMesh>(true);
			// Returns null when the button has no label.
			return label != null ? label.text : null;
		}
		set { SetText(value); }
	}

	public string BackgroundId
	{
		get { return m_backgroundId; }
	}

	public void SetText(string text)
	{
		tk2dTextMesh label = GetComponentInChildren<tk2dTextMesh>(true);
		if (label != null)
		{
			label.text = text;
			label.Commit();
		}
	}

	public void SetBackground(string spriteName)
	{
		m_backgroundId = spriteName;
		tk2dBaseSprite background = GetComponentInChildren<tk2dBaseSprite>(true);
		if (background != null)
		{
			background.SetSprite(spriteName);
		}
	}
}
