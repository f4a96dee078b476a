using UnityEngine;

// The experience multiplier badge beside the level bar ("x2").
public class ExpBadge : MonoBehaviour
{
	public void Init(double multiplier)
	{
		tk2dTextMesh label = GetComponentInChildren<tk2dTextMesh>(true);
		if (label != null)
		{
			label.text = "x" + multiplier.ToString("0.#");
			label.Commit();
		}
	}
}
