/*
 * Start wires the close button and each star, then fills the dialog text. A click raises OnClose
 * or OnStar and closes the dialog.
 */
using System;

public class RateAppDialog : DialogView
{
	public tk2dUIItem CloseButton;
	public tk2dUIItem[] Stars;
	public tk2dTextMesh TextContent;
	public event Action OnClose;
	public event Action<int> OnStar;

	void Start()
	{
		CloseButton.OnClick += CloseButton_OnClick;
		for (int i = 0; i < Stars.Length; i++)
		{
			// Star index 0 reports a rating of 1, so ratings run from 1 to Stars.Length.
			int rating = i + 1;
			Stars[i].OnClick += () => Star_OnClick(rating);
		}
		if (TextContent != null)
		{
			TextContent.text = GameStrings.RateAppDialogText;
			TextContent.Commit();
		}
	}

	private void Star_OnClick(int rating)
	{
		if (OnStar != null)
		{
			OnStar(rating);
		}
		Close();
	}

	private void CloseButton_OnClick()
	{
		if (OnClose != null)
		{
			OnClose();
		}
		Close();
	}
}
