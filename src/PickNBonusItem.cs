using UnityEngine;

// One of the PickN bonus games on screen: lit while the selection passes over it, selected when the selection lands on it.
public class PickNBonusItem : MonoBehaviour
{
	public string ResourceName;
	public GameObject ActiveObject;
	public GameObject SelectedObject;

	public bool IsActive { get; private set; }
	public bool IsSelected { get; private set; }

	public void Activate()
	{
		IsActive = true;
		SetShown(ActiveObject, true);
	}

	public void Deactivate()
	{
		IsActive = false;
		IsSelected = false;
		SetShown(ActiveObject, false);
		SetShown(SelectedObject, false);
	}

	public void Select()
	{
		IsSelected = true;
		SetShown(SelectedObject, true);
	}

	private static void SetShown(GameObject target, bool shown)
	{
		if (target != null)
		{
			target.SetActive(shown);
		}
	}
}
