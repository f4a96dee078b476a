using UnityEngine;

// A button showing one image per state (the spin button: spin, autospin, free spins...).
public class MultiStateImageButton : MonoBehaviour
{
	public GameObject[] StateImages;

	public int State { get; private set; }

	public void SetState(int state)
	{
		State = state;
		if (StateImages == null)
		{
			return;
		}
		for (int i = 0; i < StateImages.Length; i++)
		{
			if (StateImages[i] != null)
			{
				StateImages[i].SetActive(i == state);
			}
		}
	}
}
