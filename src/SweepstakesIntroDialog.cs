/*
 * Introduces a sweepstakes. Init wires the enter, info and close buttons, and tells the
 * sweepstakes manager the intro has been seen. Enter opens the purchase dialog on its main page
 * and closes this one. Info opens the active sweepstakes' info URL when one is running and leaves
 * the dialog open.
 */
using System;

public class SweepstakesIntroDialog : DialogView
{
    public tk2dUIItem EnterButton;
    public tk2dUIItem InfoButton;
    public tk2dUIItem CloseButton;

    public void Init()
    {
        if(EnterButton != null)
        {
            EnterButton.OnClick += EnterButton_OnClick;
        }

        if (InfoButton != null)
        {
            InfoButton.OnClick += InfoButton_OnClick;
        }

        if(CloseButton != null)
        {
            CloseButton.OnClick += CloseButton_OnClick;
        }

        // Marked as seen as soon as Init runs, before the player presses anything.
        SweepstakesMananger.Instance.SeenIntro();
    }

    private void EnterButton_OnClick()
    {
        UILogic UI = (UILogic)UnityEngine.Object.FindObjectOfType(typeof(UILogic));
        if (UI != null)
        {
            UI.ShowPurchaseDialog("SweepstakesIntro", string.Empty, null, "MainPage");
        }

        Close();
    }

    private void InfoButton_OnClick()
    {
        SweepstakesEvent active = SweepstakesMananger.Instance.GetActiveSweepstakesOrNull();

        if (active != null)
        {
            UnityEngine.Application.OpenURL(active.InfoUrl);
        }
    }

    private void CloseButton_OnClick()
    {
        Close();
    }
}
