/*
 * A count badge. A positive amount is stored and shown; zero or less hides the badge and resets
 * Amount to 0.
 */
using UnityEngine;

public class UIBadge : MonoBehaviour
{
	public tk2dTextMesh AmountText;

	public int Amount { get; private set; }

	public void Show(int amount)
	{
		if (amount <= 0)
		{
			Hide();
			return;
		}
		Amount = amount;
		if (AmountText != null)
		{
			AmountText.text = amount.ToString();
			AmountText.Commit();
		}
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		Amount = 0;
		gameObject.SetActive(false);
	}
}
