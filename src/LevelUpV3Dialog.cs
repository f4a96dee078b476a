/*
 * Shows a level-up banner that slides in, counts the credit grant up in text and slides back out
 * by itself, with no buttons. Init plays the sounds, schedules OnComplete after 0.05s and starts
 * the animations. The banner does not wait for the animation to finish. All running tweens are
 * kept in Tweens, so a new Init can finish and drop them before starting again. After sliding in,
 * the banner waits WaitTimeTillClose in a coroutine, then slides out and hides its content.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class LevelUpV3Dialog : MonoBehaviour
{
    public GameObject LevelImage;
    public GameObject StarLeft;
    public GameObject StarRight;

    public GameObject RewardObject;
    public tk2dTextMesh RewardTextMiddle;

    public GameObject Content;

    public event EventHandler OnComplete;

    private int Credits;
    private UILogic UI;

    public float AnimateInPositionY;
    public float AnimateOutPositionY;
    public float AnimationOutZoomDuration;
    public float AnimationInZoomDuration;
    public float WaitTimeTillClose;
    public float CountMoneyTime;
    private List<Tweener> Tweens;
    private Coroutine closeRoutine;

    /// <summary>
    /// HOTween tweens this property by name toward the credit grant, and Update writes its current
    /// value into RewardTextMiddle every frame.
    /// </summary>
    public int displayRewardAmount { get; set; }

    public void Start()
    {
        // The content starts hidden and becomes visible only when a level-up is shown.
        SetContentVisible(false);
    }

    public void Init(Engine.Level newLevel, bool hasNewBet, double newBet, UILogic ui)
    {
        UI = ui;

        playSounds();

        // The grant is converted through its string form, so it must print as a whole number that
        // fits in an int, or int.Parse throws.
        Credits = int.Parse(newLevel.CreditGrant + "");

        // OnComplete is raised 0.05s after Init, long before the banner finishes animating.
        StartCoroutine(CompleteEvent());

        ShowLevelUpGUI();
    }

    private void ShowLevelUpGUI()
    {
        InitTweens();
        Open();

        // The banner is placed at its off-screen y before the slide-in, at a fixed x of 165 and a
        // z of -20.
        this.transform.localPosition = new Vector3(165, AnimateOutPositionY, -20);
        Tweens.Add(HOTween.From(StarLeft.transform, AnimationInZoomDuration, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutBack)));
        Tweens.Add(HOTween.From(StarRight.transform, AnimationInZoomDuration, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutBack)));
        Tweens.Add(HOTween.From(LevelImage.transform, AnimationInZoomDuration, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutElastic)));
        // The count runs from whatever displayRewardAmount already holds, which is zero the first
        // time, up to Credits over CountMoneyTime.
        Tweens.Add(HOTween.To(this, CountMoneyTime, "displayRewardAmount", Credits));
        Tweens.Add(HOTween.To(this.transform, AnimationInZoomDuration, new TweenParms()
                               .Prop("localPosition", new Vector3(this.transform.localPosition.x, AnimateInPositionY, this.transform.localPosition.z))
                               .Ease(EaseType.Linear)
                               .OnComplete((t) => OnClose()))
                               );

    }

    private void InitTweens()
    {
        this.transform.position = new Vector3(this.transform.position.x, AnimateOutPositionY, this.transform.position.z);
        if (Tweens == null)
            Tweens = new List<Tweener>();
        else
        {
            CompleteEvent();
            // A pending slide-out from the previous show is stopped, so it can't hide the banner
            // during the new one.
            StopCloseToaster();
            int l = Tweens.Count;
            for (int x = 0; x < l; x++)
            {
                // Each earlier tween is completed before it is killed, so an interrupted animation
                // snaps to its end state instead of freezing halfway.
                Tweens[x].Complete();
                Tweens[x].Kill();
            }
            Tweens.Clear();
            StopCloseToaster();
        }
    }

    private void StopCloseToaster()
    {
        if (closeRoutine != null)
            StopCoroutine(closeRoutine);
        closeRoutine = null;
    }

    public void Update()
    {
        // The text is rewritten every frame from displayRewardAmount, so the counting tween shows
        // without further calls.
        RewardTextMiddle.text = displayRewardAmount + "";
    }

    public void Open()
    {
        SetContentVisible(true);
    }

    private void SetContentVisible(bool visible)
    {
        if (Content != null)
            Content.SetActive(visible);
    }

    public void OnClose()
    {
        closeRoutine = StartCoroutine(CloseToaster());
    }

    private IEnumerator CloseToaster()
    {
        yield return new WaitForSeconds(WaitTimeTillClose);
        // The slide-out tween is added to Tweens, so a new show that starts during it can complete
        // and kill it. Its end hides the content.
        Tweens.Add(HOTween.To(this.transform, AnimationOutZoomDuration, new TweenParms()
                       .Prop("localPosition", new Vector3(this.transform.localPosition.x, AnimateOutPositionY, this.transform.localPosition.z))
                       .Ease(EaseType.Linear)
                       .OnComplete((t) => SetContentVisible(false))));
    }

    private IEnumerator CompleteEvent()
    {
        yield return new WaitForSeconds(0.05f);
        if (OnComplete != null)
            OnComplete(this, EventArgs.Empty);
    }

    private void playSounds()
    {
        var levelUpClip = Resources.Load<AudioClip>("Audio/LevelUp");
        // A UX config that names a LevelUpMusic clip replaces the default level-up sound, but only
        // if that resource loads. Otherwise the default clip plays.
        var uxCfg = PlatformConstants.GetConfig<UXConfig>();
        if (uxCfg != null && uxCfg.LevelUpMusic != null)
        {
            var lvlUpTune = Resources.Load<AudioClip>("Audio/" + uxCfg.LevelUpMusic);
            if (lvlUpTune != null)
            {
                levelUpClip = lvlUpTune;
            }
        }
        if (levelUpClip != null)
        {
            // The level-up clip is routed to the "SFX" mixer group, and the payout clip is played
            // after it.
            SlotsAudioManager.Instance.Play(levelUpClip, 1f, 0f, levelUpClip.length, SlotsAudioManager.Instance.GetMixerGroup("SFX"));
        }

        var payoutClip = Resources.Load<AudioClip>("Audio/PayoutSound");
        if (payoutClip != null)
        {
            SlotsAudioManager.Instance.Play(payoutClip, 1f, 0f, payoutClip.length);
        }
    }
}
