using UnityEngine;

// The terms of service text, with a button that opens the full terms in the browser.
public class TermsOfServiceDialog : DialogView
{
	public tk2dUIItem OpenButton;
	public tk2dUIItem CloseButton;

	public void Init()
	{
		if (OpenButton != null)
		{
			OpenButton.OnClick += () => Application.OpenURL(PlatformConstants.TERMS_OF_SERVICE_URL);
		}
		if (CloseButton != null)
		{
			CloseButton.OnClick += Close;
		}
	}
}
