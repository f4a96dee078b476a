/*
 * Runs a deal-or-no-deal bonus screen. Start parses the config asset and hands a new machine and
 * this view to a BonusStateMachine. SetOfferInfo stores the offer range, resets the labels and
 * raises OnBegin one second later. Each SetCurrentOffer updates the tries and plays a
 * rolling-number animation that lands on the real offer and then unlocks the buttons. Button
 * clicks raise OnTakeDeal or OnPassDeal only while ButtonsPressable is set. CompleteBonus pulses
 * the offer text and raises OnComplete after one second.
 */
using System;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Collections;
using System.Collections.Generic;
using Engine;

public class DealNoDealBonusView : BonusView, IDealOrNoDealBonusView
{
    public tk2dTextMesh OfferText;
    public tk2dTextMesh RemainingText;
    public tk2dTextMesh PromptText;

    public tk2dUIItem TakeButton;
    public tk2dUIItem RetryButton;

    public tk2dSprite TakeButtonSprite;
    public tk2dSprite RetryButtonSprite;

    public tk2dSlicedSprite TakeButtonSlicedSprite;
    public tk2dSlicedSprite RetryButtonSlicedSprite;

    public event Action OnTakeDeal;
    public event Action OnPassDeal;
    public event Action OnBegin;
    public event Action OnComplete;

    public GameObject ResultPrefab;
    DealNoDealConfig Config;
    DealNoDealBonusMachine Machine;

    /// <summary>
    /// Both click handlers check this flag. Only ToggleButtons sets it, so clicks made during the
    /// roll animation do nothing.
    /// </summary>
    bool ButtonsPressable;

    /// <summary>
    /// Last count passed to UpdateTries. AnimateNewOffer shows the retry button only while this is
    /// above zero.
    /// </summary>
    int Tries;
    /// <summary>
    /// Range for the random numbers shown while an offer rolls. SetOfferInfo keeps it at 1 or more.
    /// </summary>
    double Low;
    double High;

    void Start()
    {


        // The config is read from the asset's raw bytes through an in-memory stream.
        TextAsset ta = ConfigAsset;
        var st = new System.IO.MemoryStream(ta.bytes);
        Config = new DealNoDealConfig(st);

        Machine = new DealNoDealBonusMachine(Config);

        StateMachine = new BonusStateMachine(Machine, UserManager.Instance.User, this, GameLogic);
        TakeButton.OnClick += new Action(TakeButton_OnClick);
        RetryButton.OnClick += new Action(RetryButton_OnClick);

    }

    /// <summary>
    /// Called by name through Invoke in SetOfferInfo, so renaming it breaks the delayed call.
    /// </summary>
    void Begin()
    {
        if (OnBegin != null)
            OnBegin();
    }


    void RetryButton_OnClick()
    {
        if (ButtonsPressable)
        {
            if (OnPassDeal != null)
                OnPassDeal();
        }
    }

    void TakeButton_OnClick()
    {
        if (ButtonsPressable)
        {
            if (OnTakeDeal != null)
                OnTakeDeal();
        }
    }


    public void SetOfferInfo(double low, double high, int tries)
    {
        Low = low;

        // Zero or negative low bounds become 1. For example, a low of -5 gives a rolling range
        // that starts at 1.
        if (Low <= 0)
            Low = 1;

        High = high;
        // OnBegin fires one second after the labels below are reset.
        Invoke("Begin", 1.0f);

        ToggleButtons(false, true);
        Reset();
    }

    public void SetCurrentOffer(double value, int tries)
    {
        // Tries is updated before the coroutine starts, so AnimateNewOffer reads the new count
        // when it decides retry visibility.
        UpdateTries(tries);
        StartCoroutine(AnimateNewOffer(value));

    }


    /// <summary>
    /// The active argument sets click gating, tint alpha (1 or 0.5) and the tk2dUIItem enabled
    /// state together. The retryActive argument only shows or hides the retry object. The plain
    /// sprites are tinted if TakeButtonSprite is assigned; otherwise the sliced sprites are.
    /// </summary>
    void ToggleButtons(bool active, bool retryActive)
    {
        if (active)
        {
            ButtonsPressable = true;

            if (TakeButtonSprite != null)
            {
                TakeButtonSprite.color = new Color(1, 1, 1, 1);
                RetryButtonSprite.color = new Color(1, 1, 1, 1);
            }
            else if (TakeButtonSlicedSprite != null)
            {
                TakeButtonSlicedSprite.color = new Color(1, 1, 1, 1);
                RetryButtonSlicedSprite.color = new Color(1, 1, 1, 1);
            }

            RetryButton.enabled = true;
            TakeButton.enabled = true;
        }
        else
        {
            ButtonsPressable = false;

            if (TakeButtonSprite != null)
            {
                TakeButtonSprite.color = new Color(1, 1, 1, .5f);
                RetryButtonSprite.color = new Color(1, 1, 1, .5f);
            }
            else if (TakeButtonSlicedSprite != null)
            {
                TakeButtonSlicedSprite.color = new Color(1, 1, 1, .5f);
                RetryButtonSlicedSprite.color = new Color(1, 1, 1, .5f);
            }



            RetryButton.enabled = false;
            TakeButton.enabled = false;
        }

        if (retryActive)
        {
            RetryButton.gameObject.SetActive(true);
        }
        else
        {
            RetryButton.gameObject.SetActive(false);
        }
    }

    public IEnumerator AnimateNewOffer(double value)
    {
        // Buttons are locked for the whole roll. Retry stays visible only if tries remain.
        ToggleButtons(false, Tries > 0);

		int i = 0;
        // Twenty ticks with a slowing delay: 10 × 0.1s = 1.0s, then 5 × 0.15s = 0.75s, then 0.15,
        // 0.25, 0.35, 0.45 and 0.55s = 1.75s. That gives about 3.5s before the real value appears.
        while (i < 20)
        {
            SlotsAudioManager.Instance.Play(Resources.Load("Audio/CreditRollSingle") as AudioClip);
            // These random values are only for display and have no link to the final offer.
            OfferText.text = Util.CreditFormat(UnityEngine.Random.Range((float)Low, (float)High), false, false, Util.DecimalFormat.NoDecimals);
            OfferText.Commit();

            if (i < 10)
            {
                yield return new WaitForSeconds(0.1f);
            }
            else if (i < 15)
            {
                yield return new WaitForSeconds(0.15f);
            }
            else
            {
                yield return new WaitForSeconds(0.15f + (0.1f * (i - 15)));
            }

            i++;
        }
        SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardAppear") as AudioClip);

        OfferText.text = value.CreditFormat(false, false, Util.DecimalFormat.NoDecimals);
        // Values above one million are drawn at scale 40 instead of 60.
        if (value > 1000000)
        {
            OfferText.scale = new Vector3(40, 40, 40);
        }
        else
        {
            OfferText.scale = new Vector3(60, 60, 60);
        }
        OfferText.Commit();

        yield return new WaitForSeconds(.25f);
        // The buttons unlock only after a short pause once the real offer is shown.
        ToggleButtons(true, Tries > 0);
    }

    public void UpdateTries(int tries)
    {
        Tries = tries;

        // A count of zero or less blanks the label instead of showing "0 tries".
        if (tries > 0)
        {
            RemainingText.text = "You have " + tries + " tries left...";
        }
        else
        {
            RemainingText.text = string.Empty;
        }
        RemainingText.Commit();
    }

    public void CompleteBonus(double amount)
    {
        StartCoroutine(CompletionAnimation(amount));
    }

    public IEnumerator CompletionAnimation(double amount)
    {
        // The event name includes Config.Name. Remaining tries are logged as a string.
        StatsManager.Instance.LogEvent("Bonus_" + Config.Name + "_DND_Complete", new Dictionary<string, object>() { { "TriesRemaining", Tries.ToString() } });
		float duration = SlotsAudioManager.Instance.Play(Resources.Load("Audio/RewardSummaryDialog") as AudioClip);
		// Background audio is ducked for the dialog clip's length plus 5 seconds.
		this.GameLogic.DuckBGAudio(5 + duration);
        // Eight yoyo loops of 0.5s each make a pulse of about 4s. OnComplete fires after 1s, so
        // the pulse keeps running after completion.
        Tweener tween = HOTween.To(OfferText.transform, .5f, new TweenParms().Prop("localScale", new Vector3(1.5f, 1.5f, 1.5f)).Loops(8));
        tween.loopType = LoopType.Yoyo;

        yield return new WaitForSeconds(1f);

        RaiseComplete();
    }

    void RaiseComplete()
    {
        if (OnComplete != null)
            OnComplete();
    }

    /// <summary>
    /// Shows High as the opening offer, resets tries to the config's NumPicks and writes the range
    /// prompt.
    /// </summary>
    public void Reset()
    {


        OfferText.text = High.CreditFormat(false, false, Util.DecimalFormat.NoDecimals);
        OfferText.Commit();

        UpdateTries(Machine.Config.NumPicks);

        PromptText.text = "Win between " + Low.CreditFormat(false, false, Util.DecimalFormat.NoDecimals) + " and " + High.CreditFormat(false, false, Util.DecimalFormat.NoDecimals);
        PromptText.Commit();

        ToggleButtons(false, true);

    }
}
