/*
 * Shows a short level-up notice with the level number and a spin count. It scales in from zero
 * when initialised and plays the level-up sound. Both buttons close it through CloseDialog, and
 * the spin button then also invokes OnGotoWheel.
 */
using System;
using UnityEngine;
using Holoville.HOTween;

public class LevelUpSpinDialog : DialogView
{
    public tk2dTextMesh LevelText;
    public tk2dTextMesh SpinText;

    public tk2dUIItem OkButton;
    public tk2dUIItem SpinButton;

    public Action OnClose { get; set;}
    public Action OnGotoWheel {get;set;}

    public void Init(int level, int spins)
    {
        // The scale is set to zero first, so the tween to 1 over 0.5s always starts from nothing,
        // even if the dialog was left at another scale.
        this.gameObject.transform.localScale = Vector3.zero;
        HOTween.To(this.gameObject.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)));

        LevelText.text = level.ToString();
        SpinText.text = spins.ToString();

        SlotsAudioManager.Instance.Play(Resources.Load("Audio/LevelUp") as AudioClip);
    }

    private void Start()
    {
        // Either button may be left unassigned, and then it simply gets no handler.
        if (OkButton != null)
        {
            OkButton.OnClick += CloseDialog;
        }

        if (SpinButton != null)
        {
            SpinButton.OnClick += OnSpinClick;
        }
    }

    void OnSpinClick()
    {
        // OnClose runs inside CloseDialog before OnGotoWheel, so a listener of both sees the close
        // first.
        CloseDialog();
        if (OnGotoWheel != null)
        {
            OnGotoWheel();
        }
    }

    void CloseDialog()
    {
        this.Close();

        if (OnClose != null)
        {
            OnClose();
        }

        // The callback is cleared after it runs, so a second close does not invoke it again until
        // a caller sets it anew.
        this.OnClose = null;
    }
}
