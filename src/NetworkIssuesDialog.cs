/*
 * Tells the player about a network problem; the OK button raises OnClose and then closes the
 * dialog.
 */
using System;
using UnityEngine;

public class NetworkIssuesDialog : DialogView
{
    public tk2dUIItem OKButton;

    public event Action OnClose;

    private void Start()
    {
        OKButton.OnClick += OKButton_OnClick;
    }

    private void OKButton_OnClick()
    {
        if (OnClose != null)
        {
            OnClose();
        }
        Close();
    }
}
