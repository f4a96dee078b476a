using UnityEngine;

// A mega wheel spin's slot on the tally: its number and multiplier, spun, then showing the slice it won.
public class WheelDisplayObject : MonoBehaviour
{
	public tk2dTextMesh ValueText;
	public tk2dTextMesh MultiplierText;
	public GameObject SpinningObject;

	public int Index { get; private set; }
	public string Value { get; private set; }

	public void Activate(int index, int multiplier)
	{
		Index = index;
		gameObject.SetActive(true);
		SetText(ValueText, (index + 1).ToString());
		SetText(MultiplierText, "x" + multiplier);
	}

	public void Spin()
	{
		if (SpinningObject != null)
		{
			SpinningObject.SetActive(true);
		}
	}

	public void SetValue(string value)
	{
		Value = value;
		if (SpinningObject != null)
		{
			SpinningObject.SetActive(false);
		}
		SetText(ValueText, value);
	}

	private static void SetText(tk2dTextMesh mesh, string text)
	{
		if (mesh != null)
		{
			mesh.text = text;
			mesh.Commit();
		}
	}
}
