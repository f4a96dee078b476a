using UnityEngine;

// A wedge of the mega wheel tally showing what a spin won.
public class WheelWedge : MonoBehaviour
{
	public tk2dTextMesh Text;

	public int Index { get; private set; }

	public void SetText(string text, int index)
	{
		Index = index;
		if (Text != null)
		{
			Text.text = text;
			Text.Commit();
		}
	}
}
