/*
 * Slide-in panel that shows a respin count. Init places the panel at AnimateOutPositionY, shifted
 * right by 56 when the TournamentsV2 experiment is 1, tweens it to AnimateInPositionY and sets the
 * counter text. While the panel is active, Update hides the modal background on every frame. Close
 * raises OnComplete and then OnClose, which tweens the panel back out and calls the base Close
 * once that tween's duration has passed.
 */
using UnityEngine;
using System;
using Assets.SlotMachineLogic;
using Engine;

public class RespinCounterDialog : DialogView
{
    public event EventHandler OnComplete;
    public event EventHandler OnGotoMap;

    public int displayRewardAmount;

    public GameObject RewardObject;

    public tk2dTextMesh RewardTextMiddle;
    public DialogManager DialogManager;

    private float CloseDialogDelay = 0.7f;
    private float CountMoneyTime = 1.5f;

    private int Credits;
    private UILogic UI;
    private float XOffset;
    
    public float AnimateInPositionY;
    public float AnimateOutPositionY;

    public AnimationCurve CurveIn;
    public AnimationCurve CurveOut;
    public float AnimationInZoomDuration;
    public float AnimationOutZoomDuration;

    private int respinCounter;

    void Start()
    {
        UI = (UILogic) FindObjectOfType(typeof (UILogic));
        XOffset = 0f;
    }

    public void Update()
    {
        // UI is null until Start runs, which is why the helper checks it.
        supressModalBG();
    }


    public void SetCounterText(int num)
    {
        this.respinCounter = num;
        // Appending string.Empty turns the number into text, for example 3 becomes "3".
        this.RewardTextMiddle.text = num + string.Empty;

    }

    public override void Open()
    {
        base.Open();
    }

    /// <summary>
    /// Declared without override, so this runs only when called through a RespinCounterDialog
    /// reference; a call through a DialogView reference goes straight to the base Close and skips
    /// OnComplete.
    /// </summary>
    public void Close()
    {
        if (this.OnComplete != null)
        {
            this.OnComplete(this, EventArgs.Empty);
        }
        this.OnClose();
    }

    private void supressModalBG()
    {
        if (UI != null)
        {
            UI.HideModalBG();
        }
    }

    public void OnClose(bool animate = true)
    {
        // The exit target adds XOffset to the current x again, so with an XOffset of 56 the panel
        // also moves 56 units right while sliding out.
        Holoville.HOTween.HOTween.To(
            transform,
            this.AnimationOutZoomDuration,
            new Holoville.HOTween.TweenParms().Prop(
                "localPosition",
                new Vector3(transform.localPosition.x + XOffset,
                            this.AnimateOutPositionY,
                            0f)).Ease(CurveOut));
        Holoville.HOTween.Sequence seq = new Holoville.HOTween.Sequence();

        // 2 - Wait, then close.
        seq.AppendInterval(this.AnimationOutZoomDuration);
        seq.AppendCallback(() =>
            {
                base.Close();
            });
        seq.Play();
    }

    public void Init(int respinCount)
    {
        // Update position of dialog based on experiment.
        if (UserManager.Instance.GetExperiment("TournamentsV2") == 1)
        {
            XOffset = 56f;
        }
        // The start is set in world coordinates, while both tweens target localPosition.
        transform.position = new Vector3(transform.position.x + XOffset,
                                            this.AnimateOutPositionY,
                                            transform.position.z);

        // Slides y from the out position to AnimateInPositionY and keeps x where the line above
        // put it.
        Holoville.HOTween.HOTween.To(
            this.transform,
            this.AnimationInZoomDuration,
            new Holoville.HOTween.TweenParms().Prop(
                "localPosition", 
                new Vector3(transform.localPosition.x, 
                            this.AnimateInPositionY, 
                            0f)).Ease(this.CurveIn));

        this.SetCounterText(respinCount);
    }

    public int getRespinCounter()
    {
        return this.respinCounter;
    }
}
