/*
 * Drives a slot machine's compact bottom bar on top of BaseBottomUI: it shortens the bet to a
 * whole number plus a scale word, hides the win box for zero or big wins, toggles turbo spin,
 * swaps spin button icons by state, and flies won credits from the win display toward the credit
 * display. The fly-out fades through the CreditAnimationAlpha property, whose setter writes to
 * whichever WinAmountSymbol _creditAnimation holds, so that field is set before each fade tween
 * starts. It also supplies aspect-ratio based machine scale and position, shifted while a top-bar
 * promotion event exists, and a fixed win animation queue.
 */
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System;
using Engine;

public class MinimalBottomUI : BaseBottomUI
{
    [Header("UI ELEMENTS")]
    public tk2dTextMesh BetDisplay2;
    public tk2dTextMesh WinFrameWinText;
    public tk2dTextMesh WinFrameLabelText;
    public GameObject WinDisplayContainer;
    public tk2dUIItem TurboButtonContainer;
    public GameObject WinAnimationSymbol;
    public tk2dSprite SpinButtonIconArtFreeSpin;
    public tk2dTextMesh FreeSpinButtonCounterText;

    [Header("ART")]
    public tk2dSprite BGArtLeft;
    public tk2dSprite BGArtRight;
    public tk2dSprite TurboButtonOn;
    public tk2dSprite TurboButtonOff;

    //tweeners
    Tweener WinAnimationSymbolTween;
    /// <summary>
    /// The flying win symbol currently on screen; while non-null, StartUpdateCreditsAnimations
    /// reuses it instead of instantiating another, and the tween completion callbacks set it back
    /// to null.
    /// </summary>
    WinAmountSymbol TempWinDisplay;

    // Credit animation alpha
    private float _creditAnimationAlpha;
    private WinAmountSymbol _creditAnimation;

    public override void InitOverrideUI(BaseMachineSpecificUI baseUI, string infoText, GenericMachineBuilder builder = null)
    {
        // Base setup runs first, then the turbo handler is subscribed and the turbo art is synced
        // with the stored user setting.
        base.InitOverrideUI(baseUI, infoText, builder);

        TurboButtonContainer.OnUp += OnTurboClicked;
        UpdateTurboButton();

        // The free spin icon is optional here and starts hidden until SetSpinButtonState selects
        // "freespin".
        if (SpinButtonIconArtFreeSpin != null)			
        {
            SpinButtonIconArtFreeSpin.gameObject.SetActive(false);			
        }
    }

    public override void UpdateBetDisplay(string text)
    {
        long calc = 0;
        string batLabel = string.Empty;
        // After commas are removed the text must be an integer, otherwise Convert.ToInt64 throws.
        long realValue = System.Convert.ToInt64(text.Replace(",",string.Empty));

        // Integer division truncates to the largest scale reached: 2,500,000 gives 2 with
        // "MILLION", 1,500 gives 1 with "THOUSAND", and 999 gives 999 with an empty label.
        if (realValue >= 1000000000)
        {
            calc = realValue / 1000000000;
            batLabel = "BILLION";
        }
        else if (realValue >= 1000000)
        {
            calc = realValue / 1000000;
            batLabel="MILLION";
        }
        else if (realValue >= 1000)
        {
            calc = realValue / 1000;
            batLabel="THOUSAND";
        }
        else
        {
            calc = realValue;
            batLabel=string.Empty;
        }

        BetDisplay.text = Util.CreditFormat(calc, false, false, Util.DecimalFormat.NoDecimals);
        BetDisplay2.text = batLabel;
    }

    public override void UpdateWinDisplay(string text)
    {
        // The machine root is searched for in the scene on every call; when it is absent, no
        // big-win check runs and bigWin stays false.
        SimpleMachineRoot machine = (SimpleMachineRoot)(GameObject.FindObjectOfType(typeof(SimpleMachineRoot)));
        Engine.LockedReelsFeature lockedReels = null;

        if (machine != null && machine.Logic != null)
        {
            	// Locked reels are only looked up when the current machine's view is a
            	// SimpleMachineView.
            	SimpleMachineFeature view = machine.GetMachineViewForMachine(machine.Logic.CurrentMachine);
            if (view is SimpleMachineView)
            {
                lockedReels = (machine.GetMachineViewForMachine(machine.Logic.CurrentMachine) as SimpleMachineView).Machine.GetFeature<Engine.LockedReelsFeature>();
            }
        }

        bool bigWin = false;

        if (machine != null && machine.GetSlotConfig() != null)
        {
            // The big-win test is skipped while a locked-reel result exists and has not reached
            // OnSpinEnd.
            if (lockedReels == null || lockedReels.LockedReelResult == null || lockedReels.LockedReelResult.OnSpinEnd)
            {
                double currentThreshold = machine.GetSlotConfig().BigWinThreshold;

                // Win over bet compared with the config threshold: win 5000 at bet 100 with
                // threshold 20 gives 50, so the box is hidden as a big win.
                if (BaseUI.WinAmount / UserManager.Instance.User.BetAmount >= currentThreshold)
                {
                    bigWin = true;
                }
            }
        }

        // The container is hidden only for the exact string "0" or a big win; the base still
        // receives the text in every case.
        if (text == "0")
        {
            WinDisplayContainer.SetActive(false);
        }
        else if (bigWin == true)
        {
            WinDisplayContainer.SetActive(false);
        }
        else
        {
            WinDisplayContainer.SetActive(true);
        }

        base.UpdateWinDisplay(text);
    }

    public override void ResetLastWinBox()
    {
        // Clears the win number and puts the label back to "LAST WIN".
        if (WinFrameWinText != null)
        {
            WinFrameWinText.text = string.Empty;
			LastWinBoxWinnings();
        }
    }

    public override void LastWinBoxWinnings()
    {
        if (WinFrameLabelText != null)
            WinFrameLabelText.text = "LAST WIN";
    }

    public override void LastWinBoxLastPaid()
    {
        // Unlike LastWinBoxWinnings, this leaves a "BONUS" label in place.
        if (WinFrameLabelText != null && WinFrameLabelText.text != "BONUS")
        {
            WinFrameLabelText.text = "LAST WIN";
        }
    }

    public override void EnterSecondaryMachineUpdateWinBoxLabel()
    {
        if (WinFrameLabelText != null)
        {
            WinFrameLabelText.text = "BONUS";
        }
    }

    public override void ExitSecondaryMachineUpdateWinBoxLabel()
    {
        LastWinBoxWinnings();
    }

    public void OnTurboClicked()
    {
        // Flips the stored user setting, then redraws the button from that setting.
        UserManager.Instance.User.TurboSpin = !UserManager.Instance.User.TurboSpin;
        UpdateTurboButton();
    }

    public void UpdateTurboButton()
    {
        // Exactly one of the On and Off sprites is visible at a time.
        if (UserManager.Instance.User.TurboSpin)
        {
            TurboButtonOn.gameObject.SetActive(true);
            TurboButtonOff.gameObject.SetActive(false);
        }
        else
        {
            TurboButtonOn.gameObject.SetActive(false);
            TurboButtonOff.gameObject.SetActive(true);
        }
    }

    #region Spin Button State Update

    public override void SetSpinButtonState(string state, string freeSpinText = "", double bet = 0)
    {
        // Base handles main state
        base.SetSpinButtonState(state, freeSpinText, bet);

        // Icons are only swapped when the counter text exists; the three icon references are then
        // used without null checks, and any state other than the three listed leaves the icons as
        // the base set them.
        if (FreeSpinButtonCounterText != null)
        {
            switch (state)
            {
                case "default":
                    FreeSpinButtonCounterText.text = string.Empty;
                    SpinButtonIconArt.gameObject.SetActive(true);
                    SpinButtonIconArtAutospin.gameObject.SetActive(false);
                    SpinButtonIconArtFreeSpin.gameObject.SetActive(false);
                    break;

                case "freespin":
                    FreeSpinButtonCounterText.text = freeSpinText;
                    SpinButtonIconArt.gameObject.SetActive(false);
                    SpinButtonIconArtAutospin.gameObject.SetActive(false);
                    SpinButtonIconArtFreeSpin.gameObject.SetActive(true);
                    break;

                case "autospin":
                    FreeSpinButtonCounterText.text = string.Empty;
                    SpinButtonIconArt.gameObject.SetActive(false);
                    SpinButtonIconArtAutospin.gameObject.SetActive(true);
                    SpinButtonIconArtFreeSpin.gameObject.SetActive(false);
                    break;
            }
        }
    }

    #endregion



    #region Credit Animation


    /// <summary>
    /// The setter keeps the text's current RGB and writes the new alpha into both color and color2
    /// of _creditAnimation's text field, so _creditAnimation must be non-null whenever the tween
    /// updates it.
    /// </summary>
    public float CreditAnimationAlpha
    {
        get
        {
            return _creditAnimationAlpha;
        }
        set
        {
            _creditAnimationAlpha = value;

            Color startColor = _creditAnimation.GetTextField().color;
            _creditAnimation.GetTextField().color = new Color(startColor.r, startColor.g, startColor.b, _creditAnimationAlpha);
            _creditAnimation.GetTextField().color2 = new Color(startColor.r, startColor.g, startColor.b, _creditAnimationAlpha);
        }
    }

    public override void StartUpdateCreditsAnimations(double amount, bool isSecondaryMachine)
    {
        Vector3 startPositionAnim = WinDisplay.transform.position;
        Vector3 endPositionAnim = BaseUI.CreditDisplay.gameObject.transform.position;
        Vector3 endSizeAnim = new Vector3(1, 1, 1);

        // The target is shifted 30 units left of the credit display.
        endPositionAnim = new Vector3(endPositionAnim.x - 30, endPositionAnim.y, endPositionAnim.z);

        float durationAnim = 0.6f;
        // The fade waits 0.5s and lasts 0.09s, so it ends around 0.59s, just before the 0.6s move
        // finishes.
        float animStageTwoStart = 0.50f;

        if (isSecondaryMachine)
        {
            // In a secondary machine the label becomes "BONUS"; otherwise it goes back to "LAST
            // WIN".
            WinFrameLabelText.text = "BONUS";
        }
        else
        {
            LastWinBoxWinnings(); //set back to last win
        }

        //if not null, only change text winframe
        if (TempWinDisplay != null)
        {
            // Reuse path: a symbol from an earlier call that has not finished is re-initialised
            // and given fresh fade, scale and move tweens, and the method returns without touching
            // the accumulated frame total.
            TempWinDisplay.Init(UserManager.Instance.User.TurboSpin);
            if (WinFrameWinText != null)
            {
                WinFrameWinText.text = Util.CreditFormat(amount, false, false, Util.DecimalFormat.NoDecimals);
            }
            _creditAnimation = TempWinDisplay;
            // The field, not the property, is reset so the fade tween starts from fully opaque.
            _creditAnimationAlpha = 1;
            HOTween.To(this, 0.09f, new TweenParms()
                .Prop("CreditAnimationAlpha", 0f)
                .Delay(animStageTwoStart)
                .Ease(EaseType.EaseInBack));

            HOTween.To(TempWinDisplay.transform, 0.59f, new TweenParms()
                .Prop("localScale", endSizeAnim)
                .Ease(EaseType.EaseInBack));

            HOTween.To(TempWinDisplay.transform, 0.60f, new TweenParms()
                .Prop("localPosition", endPositionAnim)
                .OnComplete(() =>
                {
                    if (TempWinDisplay != null)
                    {
                        GameObject.Destroy(TempWinDisplay);
                        TempWinDisplay = null;
                    }
                })
                .Ease(EaseType.EaseInBack));

            return;
        }

        //check if we have winframe
        if (WinFrameWinText!=null)
        {
            // The frame's current text is parsed back into a number; in a secondary machine the
            // new win adds onto it, e.g. 200 shown plus 50 won shows 250.
            double holder = 0;
            if (WinFrameWinText.text != null && WinFrameWinText.text != String.Empty)
            {
                holder = Convert.ToDouble(WinFrameWinText.text);
            }

            if (isSecondaryMachine)
            {
                amount = amount + holder;
            }

            if (WinFrameWinText != null)
            {
                WinFrameWinText.text = Util.CreditFormat(amount, false, false, Util.DecimalFormat.NoDecimals);
            }

            // The text pops up to 0.7 scale, then its completion callback bounces it back down to
            // 0.6, each step taking 0.59s.
            Vector3 endSizeText = new Vector3(0.7f, 0.7f, 1.1f);
            Vector3 startScaleWinText = new Vector3(0.6f, 0.6f, 0.9f);

            HOTween.To(WinFrameWinText.transform, 0.59f, new TweenParms()
              .Prop("localScale", endSizeText)
                .Ease(EaseType.EaseOutBounce)
                .OnComplete(() =>
                {
                    if (WinFrameWinText != null)
                    {
                        HOTween.To(WinFrameWinText.transform, 0.59f, new TweenParms()
                            .Prop("localScale", startScaleWinText)
                            .Ease(EaseType.EaseOutBounce));
                    }
                }));



        }

        //winframe no, or no winframe, create animation OVER FRAME
        GameObject display = GameObject.Instantiate(WinAnimationSymbol) as GameObject;
        // A new symbol is created over the frame: its local scale copies WinDisplay's world scale
        // and its local position is set from WinDisplay's world position.
        display.transform.localScale = WinDisplay.transform.lossyScale;
        display.transform.localPosition = startPositionAnim;

        WinAmountSymbol pop = display.GetComponent<WinAmountSymbol>();
        // Stored so a call made while this one is still flying reuses it instead of creating
        // another.
        TempWinDisplay = pop;
        pop.Init(UserManager.Instance.User.TurboSpin);
        _creditAnimation = pop;
        _creditAnimationAlpha = 1;
        HOTween.To(this, 0.09f, new TweenParms()
            .Prop("CreditAnimationAlpha", 0f)
            .Delay(animStageTwoStart)
            .Ease(EaseType.EaseInBack));

        // Scaling takes 0.59s and the move 0.6s; when the move completes the object is destroyed
        // and TempWinDisplay cleared so the next call creates a fresh symbol.
        HOTween.To(display.transform, durationAnim - 0.01f, new TweenParms()
                .Prop("localScale", endSizeAnim)
                .Ease(EaseType.EaseInBack));

        HOTween.To(display.transform, durationAnim, new TweenParms()
                .Prop("localPosition", endPositionAnim)
                .OnComplete(() =>
                {
                    if (display != null)
                    {
                        GameObject.Destroy(display);
                        TempWinDisplay = null;
                    }
                })
                .Ease(EaseType.EaseInBack));
    }

    /// <summary>
    /// Nothing to stop; the tweens end themselves through their completion callbacks.
    /// </summary>
    public override void StopUpdateCreditsAnimations()
    {

    }

    #endregion

    #region Generic Machine Setup/Display Override Methods

    /// <summary>
    /// Returning true tells the caller to use GetSpecificMachineScale and
    /// GetSpecificMachinePosition.
    /// </summary>
    public override bool HasSpecificMachineScale()
    {
        return true;
    }

    public override Vector3 GetSpecificMachineScale(SimpleMachineRoot.ScaleOptions scales)
    {
        const float fourByThreeAspectRatio = 4f / 3f;
        const float sixteenByNineAspectRatio = 16f / 9f;
        const float aspectRatioDifference = sixteenByNineAspectRatio - fourByThreeAspectRatio;

        // Mini Bottom UI
        float currentAspectRatio = (float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height;
        // t = (aspect − 4/3) / (16/9 − 4/3), which Mathf.Lerp clamps to 0..1; a 16:10 screen (1.6)
        // gives t ≈ 0.6, leaning toward the 16:9 values.
        float xValue = Mathf.Lerp(scales.FourByThreeNoTournaments, scales.SixteenByNineNoTournaments, (currentAspectRatio - fourByThreeAspectRatio) / aspectRatioDifference);
        float yValue = Mathf.Lerp(scales.FourByThreeNoTournamentsY, scales.SixteenByNineNoTournamentsY, (currentAspectRatio - fourByThreeAspectRatio) / aspectRatioDifference);

		// Wide screens above 1.4 shrink both axes by 0.05 while a top-bar promotion exists; z
		// reuses xValue.
		if ((float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height > 1.4f)
		{
			PromotionEvent eventData = GameEventManager.Instance.GetPromotionEventUsingTopBar();
			
			if(eventData!= null)
			{
				//promo is running
				yValue -= 0.05f;
	            xValue -= 0.05f;
			}
		}
		
		Vector3 FullDisplayScale = new Vector3(xValue, yValue, xValue);
		return FullDisplayScale;
    }

    public override Vector3 GetSpecificMachinePosition(SimpleMachineRoot.ScaleOptions scales)
    {
        Vector3 fullDisplayPos;
        // Below 1.4 the 4:3 offsets are used with y lowered by 1; from 1.4 up the 16:9 offsets are
        // lowered by 1, or by 1.5 while a promotion exists, so exactly 1.4 gets the promotion
        // shift here but not in the scale.
        if ((float)UnityEngine.Screen.width / (float)UnityEngine.Screen.height < 1.4f)
		{
            fullDisplayPos = new Vector3(scales.FourByThreeXOffsetNoTournaments, scales.FourByThreeYOffsetNoTournaments - 1, 0f);
        }
        else
		{
			float offsetYFromPromotionEvent = -1;
			
			PromotionEvent eventData = GameEventManager.Instance.GetPromotionEventUsingTopBar();
			
			if(eventData!= null)
			{
				//promo is running
				offsetYFromPromotionEvent = -1.5f;
			}
			
			fullDisplayPos = new Vector3(scales.SixteenByNineXOffsetNoTournaments, scales.SixteenByNineYOffsetNoTournaments + offsetYFromPromotionEvent, 0f);
		}
        return fullDisplayPos;
    }

    public override bool HasSpecificWinAnimation()
    {
        return true;
    }

    public override void AddWinAnimationToQueue(SimpleMachineView view, MachineOperationQueue queue, float pauseTime)
    {
        // Order matters: pause, show credits, complete the wins, then hide them, each pushed onto
        // the queue in that sequence.
        queue.Push(new WaitOperation(pauseTime, true));
        queue.Push(new ShowCreditsOperation(view, 0, 0));
        queue.Push(new CompleteWinsOperation(view));
        queue.Push(new HideWinsOperation(view, true));
    }


    #endregion
}
