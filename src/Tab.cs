/*
 * Tab that shows its selected or unselected object; either object may be unassigned.
 */
using UnityEngine;

public class Tab : MonoBehaviour
{
	public GameObject SelectedState;
	public GameObject UnselectedState;

	public bool Selected { get; private set; }

	public void SetSelected(bool selected)
	{
		// Selected is stored even when both objects are missing.
		Selected = selected;
		if (SelectedState != null)
		{
			SelectedState.SetActive(selected);
		}
		if (UnselectedState != null)
		{
			UnselectedState.SetActive(!selected);
		}
	}
}
