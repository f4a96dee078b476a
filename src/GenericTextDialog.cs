/*
 * A text popup with an optional header image, an optional X button, a close button and an action
 * button that appears only when an action callback is given. Every click closes the dialog first.
 * It then runs the button's own callback and after that the public OnClose or OnAction hook,
 * depending on which button was pressed.
 */
using UnityEngine;
using System;

public class GenericTextDialog : DialogView
{
    public GameObject HeaderImage;
    public tk2dTextMesh BodyText;
    public tk2dUIItem CloseButton;
    public tk2dUIItem ActionButton;
    public tk2dUIItem XButton;
    public AudioSource AchievementSound;

    Action ClickClose;
    Action ClickAction;

    public Action OnClose;
    public Action OnAction;

    void Start()
    {
        if (XButton != null)
        {
            XButton.OnClick += XButton_Click;
        }

        CloseButton.OnClick += CloseButton_Click;
        ActionButton.OnClick += ActionButton_Click;
    }

    public void Init(string text, Action onAction, Action onClose=null, bool showHeader=true, bool playSound=true, bool showXButton=false)
    {
        if(HeaderImage != null)
            HeaderImage.SetActive(showHeader);
        if (XButton != null)
            XButton.gameObject.SetActive(showXButton);
        // Stopping the sound only helps when the AudioSource is already playing at this point.
        if (!playSound && AchievementSound != null)
            AchievementSound.Stop();

        BodyText.text = text;

        bool hasOnActionButton = (onAction != null);
        ActionButton.gameObject.SetActive(hasOnActionButton);
        Vector3 newCloseButtonPos = CloseButton.transform.localPosition;

        if(hasOnActionButton)
        {
            ClickAction += onAction;
            // With an action button present, the close button moves to x = -87 to make room.
            // Without one it is centred at 0.
            newCloseButtonPos.x = -87f;
        }
        else
        {
            newCloseButtonPos.x = 0;
        }

        if(onClose != null)
            ClickClose += onClose;

        CloseButton.transform.localPosition = newCloseButtonPos;

        // Commit makes the new body text render at once.
        BodyText.Commit();
    }

    void XButton_Click()
    {
        // The X button runs no callback of its own but still fires the public OnClose hook.
        Trigger(null, false);
    }

    void CloseButton_Click()
    {
        Trigger (ClickClose, false);
    }

    void ActionButton_Click()
    {
        Trigger(ClickAction, true);
    }

    /// <summary>
    /// actionClick picks which public hook runs after the button's callback. OnClose and
    /// ClickAction are then set to null so they do not fire again on a later click.
    /// </summary>
    void Trigger(Action action, bool actionClick)
    {
        Close ();

        if(action != null)
            action();

        if(!actionClick)
        {
            if(OnClose != null)
                OnClose();
        }
        else
        {
            if(OnAction != null)
                OnAction();
        }
        OnClose = null;
        ClickAction = null;
    }
}
