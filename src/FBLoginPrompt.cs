/*
 * A dialog that shows the signup credit grant; its login button closes the dialog, then raises
 * OnLoginFacebook.
 */
using System;

public class FBLoginPrompt : DialogView
{
	public tk2dUIItem LoginButton;
	public tk2dTextMesh BonusText;

	public event Action OnLoginFacebook;

	public void Init()
	{
		FacebookConfig config = PlatformConstants.GetConfig<FacebookConfig>();
		if (BonusText != null && config != null)
		{
			// Groups thousands, so 5000 shows as 5,000.
			BonusText.text = string.Format("{0:#,###0}", config.CreditGrantOnSignup);
			BonusText.Commit();
		}
		if (LoginButton != null)
		{
			// Removing the handler first keeps repeated Init calls from attaching it twice.
			LoginButton.OnClick -= LoginClicked;
			LoginButton.OnClick += LoginClicked;
		}
	}

	private void LoginClicked()
	{
		Close();
		if (OnLoginFacebook != null)
		{
			OnLoginFacebook();
		}
	}
}
