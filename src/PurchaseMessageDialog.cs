/*
 * Shows one of three fixed messages (processing, success or failure) by activating the dialog and
 * setting its texts. The spinner shows only while waiting, and the close button only otherwise.
 */
using UnityEngine;

public class PurchaseMessageDialog : MonoBehaviour
{
	public tk2dTextMesh Title;
	public tk2dTextMesh Message;
	public GameObject WaitingIndicator;
	public tk2dUIItem CloseButton;

	public void ShowWaiting()
	{
		Show("PROCESSING", "Please wait while we process your purchase...", true);
	}

	public void ShowSuccess()
	{
		Show("THANK YOU", "Your purchase was successful!", false);
	}

	public void ShowError(string productId)
	{
		Show("PURCHASE FAILED", "Your purchase of " + productId + " could not be completed.\nYou have not been charged.", false);
	}

	private void Show(string title, string message, bool waiting)
	{
		gameObject.SetActive(true);
		if (Title != null)
		{
			Title.text = title;
		}
		if (Message != null)
		{
			Message.text = message;
		}
		if (WaitingIndicator != null)
		{
			WaitingIndicator.SetActive(waiting);
		}
		if (CloseButton != null)
		{
			// Every Show clears the close button's handlers, so any handler must be attached after
			// the call.
			CloseButton.ClearEvents();
			CloseButton.gameObject.SetActive(!waiting);
		}
	}
}
