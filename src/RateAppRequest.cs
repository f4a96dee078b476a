/*
 * Store-review request dialog showing two lines of text; OK raises OnOKButton, the close button
 * logs a cancel event and raises OnClose, and both then close the view.
 */
using System;
using UnityEngine;

public class RateAppRequest : DialogView
{
    public tk2dUIItem CloseButton;
    public tk2dUIItem OKButton;
    public tk2dTextMesh TextContent1;
    public tk2dTextMesh TextContent2;
    public event Action OnClose;
    public event Action OnOKButton;

    void Start ()
    {
        CloseButton.OnClick += CloseButton_OnClick;
	    OKButton.OnClick += OKButton_OnClick;

	    TextContent1.text = GameStrings.RateAppRequestText1;
	    TextContent1.Commit();
	    TextContent2.text = GameStrings.RateAppRequestText2;
	    TextContent2.Commit();
    }

    private void OKButton_OnClick()
    {
        if (OnOKButton != null)
        {
            // Raised before Close so the subscriber runs while the dialog is still open.
            OnOKButton();
        }
        Close();
    }

    private void CloseButton_OnClick()
    {
        StatsManager.Instance.LogEvent("reviewRequestDialogCancel", StatsManager.Instance.BuildPlayerStateStats());
        if(OnClose != null)
        {
            OnClose();
        }
        Close();
    }

}
