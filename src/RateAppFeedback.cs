/*
 * Start wires both buttons and fills the text. OK raises OnOKButton, while close logs a cancel
 * event and raises OnClose, and each then closes the dialog. All three fields are used without
 * null checks.
 */
using System;

public class RateAppFeedback : DialogView
{
	public tk2dUIItem CloseButton;
	public tk2dUIItem OKButton;
	public tk2dTextMesh TextContent;
	public event Action OnClose;
	public event Action OnOKButton;

	void Start()
	{
		CloseButton.OnClick += CloseButton_OnClick;
		OKButton.OnClick += OKButton_OnClick;
		TextContent.text = GameStrings.RateAppFeedbackText;
		TextContent.Commit();
	}

	private void OKButton_OnClick()
	{
		if (OnOKButton != null)
		{
			OnOKButton();
		}
		Close();
	}

	private void CloseButton_OnClick()
	{
		StatsManager.Instance.LogEvent("emailFeedbackRequestDialogCancel", StatsManager.Instance.BuildPlayerStateStats());
		if (OnClose != null)
		{
			OnClose();
		}
		Close();
	}
}
