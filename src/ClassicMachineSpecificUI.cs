/*
 * Runs the classic slot machine screen's controls on top of BaseMachineSpecificUI. Init wires the
 * buttons and resolves the current machine name, then sets up the experiment-gated extras: the exp
 * badge, the VIP card, the machine event panel, the mastery widget and daily challenges. Credit
 * and win counters animate by tweening the inherited Credits and Win properties with HOTween, and
 * the Update*Text methods write the formatted values into the text meshes. Most display changes
 * are also forwarded to BottomUIOverride when one is assigned. Machine event visuals are refreshed
 * every FixedUpdate, and again when a resource doober finishes its flight.
 */
using System;
using System.Collections.Generic;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using Holoville.HOTween.Core.Easing;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;
using Collapsing;
using Wellezo.Economy;

public partial class ClassicMachineSpecificUI : BaseMachineSpecificUI
{
    /// <summary>
    /// Scene references assigned in the Unity inspector. Init uses BetMaxButton, InfoButton and
    /// LobbyButton without null checks, so these must be set.
    /// </summary>
    [Header("CLASSIC UI ELEMENTS")]
    public MultiStateImageButton SpinImageButton;

    public tk2dUIItem BetMaxButton;
    public tk2dUIItem InfoButton;
    public tk2dUIItem LobbyButton;
    public tk2dUIItem OfferWallButton;
    public tk2dTextMesh BetDisplayProgressive;
    public tk2dTextMesh WinDisplayProgressive;
    public GameObject NonProgressiveUI;
    public tk2dTextMesh BetLabel;
    public tk2dTextMesh BetLabelProgressive;
    public tk2dTextMesh BetDisplayGrayText;
    public tk2dTextMesh BetDisplayGrayTextProgressive;

    public GameObject ChallengeContainer;
    public GameObject DailyChallengeContainer;
    public tk2dUIItem DailyChallenge;
    public tk2dTextMesh DailyChallengeCompleted;
    public tk2dTextMesh DailyChallengeTotal;
    public tk2dTextMesh DailyChallengeMinBet;

    public GameObject SpinButtonBlocker;

    private SpecialOffer SpecialDeal;

    public tk2dUIItem VIPCardHolder;
    public tk2dUIItem VIPCardHolderMask;
    public GameObject VIPCardHolderCard;
    public GameObject VIPCardHolderCardPrefab;
    public tk2dUIItem VIPButton;
    public tk2dTextMesh VIPLevelText;
    public tk2dSlicedSprite VIPLevelBar;
    public GameObject ParticleSystemNormal;
    public GameObject ParticleSystemVIP;

    public tk2dUIItem MachineEventTop;
    public tk2dSprite MachineEventTopResourceImage;
    public tk2dTextMesh MachineEventTopResourceText;
    public tk2dSprite MachineEventTopIcon;
    public tk2dSprite MachineEventTopMessageImage;
    public tk2dTextMesh MachineEventTopMessageText;
    public tk2dSlicedSprite MachineEventTopFrame;
    public GameObject MachineEventBottom;
    public tk2dSprite MachineEventBottomIcon;
    public tk2dSprite MachineEventBottomDivider;
    public tk2dSprite MachineEventBottomEligible;
    public tk2dSprite MachineEventBottomIneligible;
    public tk2dSprite MachineEventResourceDoober;

    /// <summary>
    /// Looked up for CurrentMachine in SetupMachineEventUI and null when no event is active.
    /// TriggerMachineEventResourceDoober calls PlaySound on it unchecked, so it relies on an event
    /// being present.
    /// </summary>
    private MachineEvent ActiveMachineEvent;
    /// <summary>
    /// Kept so that a new doober trigger can complete the previous flight before starting another.
    /// </summary>
    private Tweener MachineEventResourceDooberTween;
    /// <summary>
    /// When non-null, a click on the top event panel counts as a bonus attempt instead of opening
    /// the info dialog.
    /// </summary>
    private Sequence MachineEventReadyTween;
    /// <summary>
    /// Restored on click, because killing the ready tween leaves the scale wherever that tween
    /// stopped.
    /// </summary>
    private Vector3 MachineEventTopOriginalScale;
    /// <summary>
    /// Recreated empty each time SetupMachineEventUI runs.
    /// </summary>
    private Dictionary<int, Color> MachineEventTopOriginalColors;
    /// <summary>
    /// Starts as "None", takes the GameLogic config name if one is available, and is then
    /// overridden by SimpleRoot.MachineName. It is the key for the machine event lookup, mastery
    /// and event click calls.
    /// </summary>
    private string CurrentMachine;

    private static readonly Color GRAY = new Color(0.500f, 0.500f, 0.500f, 1.000f);

    /// <summary>
    /// Only created in the VIP_UIv2 branch of Init, which is why UpdateVIPUI null-checks it before
    /// re-initialising the card.
    /// </summary>
    public VIPCardBorder VIPCardHolderCardInstance { get; private set; }

    /// <summary>
    /// Refreshes the top event display at the fixed physics timestep rather than once per rendered
    /// frame.
    /// </summary>
    private void FixedUpdate()
    {
        UpdateMachineEventUI(true);
    }

    /// <summary>
    /// Identifies this UI variant by the string "Classic".
    /// </summary>
    public override string GetType() { return "Classic"; }
    
    /// <summary>
    /// Order matters here: CurrentMachine has to be final before SetupMachineEventUI and
    /// MasteryWidget.Init read it. Handlers are added with +=, so each extra Init call adds another
    /// subscription.
    /// </summary>
    public override void Init()
    {
        base.Init();

        BetMaxButton.OnUp += UI.UIMaxBet;
        InfoButton.OnUp += UI.ShowHelpDialog;
        LobbyButton.OnUp += (UI.GotoLobby);

        if (OfferWallButton != null)
            OfferWallButton.gameObject.SetActive(false);
        
        // Entering the machine resets the user's bet multiplier to 1.
        UserManager.Instance.User.BetMultiplier = 1;
        
        // May find nothing, in which case CurrentMachine stays "None" until the SimpleRoot
        // override below.
        GameLogic gameLogic = (GameLogic)FindObjectOfType(typeof(GameLogic));

        CurrentMachine = "None";

		if (gameLogic != null && gameLogic.CurrentSlotMachine != null && gameLogic.CurrentSlotMachine.Config != null)
            CurrentMachine = gameLogic.CurrentSlotMachine.Config.Name;

        // Looked up before the SimpleRoot override, so it uses the GameLogic config name. For
        // example, a multiplier of 2 shows a badge, while 1 shows none.
        double expMultiplier = UserManager.Instance.GetExpMultiplier(CurrentMachine);
        
        if (expMultiplier > 1)
        {
            // If the prefab is missing from Resources, no badge is shown. The variable is then
            // reused to hold the spawned instance.
            GameObject expBadgePrefab = Resources.Load<GameObject>("DialogPrefabs/ExpBadge");

            if (expBadgePrefab != null)
            {
                // The badge is parented under LevelUI's child named "XPAttach".
                expBadgePrefab = Util.InstantiateOnParent(expBadgePrefab, LevelUI.transform.Find("XPAttach"));
                
                ExpBadge expBadge = expBadgePrefab.GetComponent<ExpBadge>();
                
                expBadge.Init(expMultiplier);
            }
        }
        
        if (UI.SimpleRoot != null)
            CurrentMachine = UI.SimpleRoot.MachineName;

		FacebookLobbyLogic facebookLobbyLogic = FindObjectOfType<FacebookLobbyLogic>();

		if (facebookLobbyLogic != null)
			facebookLobbyLogic.OnCreditGrant += () => UpdateCredits(UserManager.Instance.User.Credits);

        // The VIP layout needs the experiment value to be exactly 1 and all three VIP items to be
        // assigned; otherwise the fallback branch hides whatever VIP items exist.
        if (UserManager.Instance.GetExperiment("VIP_UIv2") == 1 && VIPCardHolder != null && VIPButton != null && VIPCardHolderMask != null)
        {
            VIPCardHolder.OnUp += UIShowVIPMemberDialogCardButton;
            VIPCardHolderMask.OnUp += UIShowVIPMemberDialogCardButton;
            VIPButton.OnUp += UIShowVIPMemberDialogButton;
            // In the VIP layout the card and VIP button take the place of the add-credits and max
            // bet buttons.
            AddCreditesButton.gameObject.SetActive(false);
            BetMaxButton.gameObject.SetActive(false);

            // The card is placed in its resting pose first (rotated 270 degrees, scaled 5), so
            // that UpdateVIPUI(true) initialises it with the user before the slide starts.
            GameObject cardBorderGameObject = Util.InstantiateOnParent(VIPCardHolderCardPrefab, VIPCardHolderCard.transform);
            VIPCardHolderCardInstance = cardBorderGameObject.GetComponent<VIPCardBorder>();
            cardBorderGameObject.transform.localPosition = new Vector3(56.2f, -50.7f, -1);
            cardBorderGameObject.transform.localRotation = Quaternion.Euler(0, 0, 270);
            cardBorderGameObject.transform.localScale = new Vector3(5, 5, 1);

            UpdateVIPUI(true);

            // The card jumps up to y 18 and then tweens back down to the resting y of -50.7 over
            // 0.5 seconds, after a 0.4 second delay.
            cardBorderGameObject.transform.localPosition = new Vector3(56.2f, 18f, -1);
            HOTween.To (cardBorderGameObject.transform, 0.5f, new TweenParms()
                .Prop("localPosition", new Vector3(56.2f, -50.7f, -1))
                .Delay(0.4f)
                .Ease(EaseType.EaseOutCubic));

            // The sound fires 0.5 seconds in, which is 0.1 seconds into the card's slide.
            Sequence cardSlideSequence = new Sequence();
            cardSlideSequence.AppendInterval (0.5f);
            cardSlideSequence.AppendCallback (() => SlotsAudioManager.Instance.Play (Resources.Load ("Audio/VIP_Card") as AudioClip));
            cardSlideSequence.Play ();

            // This branch swaps the particle systems without null checks, unlike the fallback
            // branch, so both must be assigned for the VIP layout.
            ParticleSystemNormal.SetActive(false);
            ParticleSystemVIP.SetActive(true);
        }
        else
        {
            if (VIPCardHolder != null)
            {
                VIPCardHolder.gameObject.SetActive(false);
            }

            if (VIPButton != null)
            {
                VIPButton.gameObject.SetActive(false);
            }

            if (VIPCardHolderMask)
            {
                VIPCardHolderMask.gameObject.SetActive(false);
            }

            if (ParticleSystemNormal != null)
            {
                ParticleSystemNormal.SetActive(true);
            }

            if (ParticleSystemVIP != null)
            {
                ParticleSystemVIP.SetActive(false);
            }
        }
        
        // Runs after the SimpleRoot override so the event lookup uses the final machine name.
        SetupMachineEventUI();

        if (MasteryWidget != null)
        {
            // Initialised even when the experiment hides it, so its state is ready if it is shown.
            MasteryWidget.Init(CurrentMachine);
            
            if (UserManager.Instance.GetExperiment("MachineMastery") > 0)
            {
                MasteryWidget.gameObject.SetActive(true);
            }
            else
            {
                MasteryWidget.gameObject.SetActive(false);
            }
        }
        
        // Daily challenges are only populated when the experiment value is exactly 1.
        if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
        {
            UpdateDailyChallenges();
        }
    }

    /// <summary>
    /// Shows either AchievementUI or LevelUI, never both. It does nothing when AchievementUI is not
    /// assigned.
    /// </summary>
    public override void SetHighRollerUIState(bool enabled)
    {
        if (AchievementUI)
        {
            if (enabled)
            {
                AchievementUI.gameObject.SetActive(true);
                LevelUI.gameObject.SetActive(false);
            }
            else
            {
                AchievementUI.gameObject.SetActive(false);
                LevelUI.gameObject.SetActive(true);
            }
        }
    }
    
    /// <summary>
    /// Without a holder nothing changes. Otherwise the rarity is set and the machine level UI
    /// replaces LevelUI.
    /// </summary>
    public override void EnableMachineLevelUI(int rarity)
    {
        if (MachineLevelUIHolder == null)
        {
            return;
        }
        
        MachineLevelUI.Rarity = rarity;
        ShowMachineLevelUI = true;
        MachineLevelUIHolder.SetActive(true);
        LevelUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Completes any running credit tween first, so Credits holds the previous target before delta
    /// is taken. The tween plugins here are speed based, so bet then means credits per second. With
    /// a bet of 100 and a gain of 5000, tweenMultiplier is 50, which exceeds 10. bet becomes 500
    /// per second, so the speed-based rollup takes 10 seconds. A gain of 500 keeps 100 per second
    /// and takes 5 seconds.
    /// </summary>
    public override void UpdateCredits(double value, bool instant = false, bool UseBetAmount = false)
    {
        if (CreditTween != null)
        {
            CreditTween.Complete();
            CreditTween = null;
        }

        double bet = UserManager.Instance.User.BetAmount;

        double tweenMultiplier = (value - Credits) / bet;
        double fastestMult = 10;
        double delta = (value - Credits);

        if (tweenMultiplier > fastestMult)
        {
            bet = delta / fastestMult;
        }

        // A drop in credits or an instant request sets Credits directly. Gains with UseBetAmount
        // use the config rollup time if it is positive, and otherwise the capped speed.
        if (UseBetAmount || instant)
        {
            //if the value is going down then always update instantly and return
            if (value < Credits || instant)
            {
                Credits = value;
                return;
            }
            
            // Uses the real bet, not the capped speed, to find the win multiplier for the rollup
            // lookup.
            double multiplier = delta / UserManager.Instance.User.BetAmount;

            float seconds = BaseMachineSpecificUI.GetRollupSecondsForMultiplier(multiplier, SlotConfig);

            if (seconds > 0)
            {
                CreditTween = HOTween.To(this, seconds, new TweenParms()
                    .Prop("Credits", new PlugDouble(value))
                    .Ease(EaseType.Linear));
            }
            else
            {
                CreditTween = HOTween.To(this, (float)bet, new TweenParms()
                    .Prop("Credits", new PlugDouble(value))
                    .SpeedBased());
            }
        }
        else
        {
            // Duration grows by one second per 60000 credits, from a base of 5 seconds, and is
            // capped at 10. A gain of 120000 takes 7 seconds, while 600000 computes 15 and is
            // capped to 10.
            tweenMultiplier = 5 + (delta / 60000);

            if (tweenMultiplier > 10)
                tweenMultiplier = 10;

            float time = (float)tweenMultiplier;

            CreditTween = HOTween.To(this, time, new TweenParms()
                .Prop("Credits", new PlugDouble(value))
                .Ease(EaseType.Linear));
        }
    }

    /// <summary>
    /// Jumps the counter to its target and stops any override rollup effects.
    /// </summary>
    public override void CompleteUpdateCredits()
    {
        if (CreditTween != null)
        {
            CreditTween.Complete();
        }

        StopUpdateCreditsAnimations();
    }

    /// <summary>
    /// Only the bottom override has credit animations; without one this does nothing.
    /// </summary>
    public override void StartUpdateCreditsAnimations(double amount, bool isSecondaryMachine)
    {
        if (BottomUIOverride != null)
        {
            BottomUIOverride.StartUpdateCreditsAnimations(amount, isSecondaryMachine);
        }
    }

    public override void StopUpdateCreditsAnimations()
    {
        if (BottomUIOverride != null)
        {
            BottomUIOverride.StopUpdateCreditsAnimations();
        }
    }

    /// <summary>
    /// The previous win tween is completed first, so in delta mode value adds to the prior target.
    /// WinAmount gets the target at once while Win animates towards it.
    /// </summary>
    public override void UpdateWin(double value, bool delta = false, bool instant = false, float manualTime = 0)
    {
        if (WinTween != null)
            WinTween.Complete();

        double newValue = 0;

        if (!delta)
        {
            newValue = value;
        }
        else
        {
            newValue = Win + value;
        }

        WinAmount = newValue;

        if (instant)
        {
            Win = newValue;
        }
        else if (manualTime > 0)
        {
            WinTween = new Sequence();
            WinTween.Append(HOTween.To(this, manualTime, new TweenParms()
                .Prop("Win", new PlugDouble(newValue))
                .Ease(EaseType.Linear)));
            WinTween.Play();
        }
        else
        {
            // Rollup time comes from the config by win-to-bet multiple; if that gives no time, a
            // speed-based tween is used instead.
            double mult = newValue / UserManager.Instance.User.BetAmount;
            float seconds = BaseMachineSpecificUI.GetRollupSecondsForMultiplier(mult, SlotConfig);

            if (seconds > 0)
            {
                manualTime = seconds;
                WinTween = new Sequence();
                WinTween.Append(HOTween.To(this, manualTime, new TweenParms()
                    .Prop("Win", new PlugDouble(newValue))
                    .Ease(EaseType.Linear)));
                WinTween.Play();
            }
            else
            {
                // Speed is in units per second. With a bet of 100, a win of 1000 is over 1.5 bets,
                // so the rate becomes 666.7 and the rollup takes 1.5 seconds. A win of 120 keeps
                // 100 per second and takes 1.2 seconds.
                double rate = UserManager.Instance.User.BetAmount;

                double mult6x = newValue / rate;
                if (mult6x > 1.5f)
                    rate = (float)(newValue / 1.5f);

                UXConfig uxConfig = PlatformConstants.GetConfig<UXConfig>();
                //If we set variable win speed to true it tweens a bit slower on a base win.
                if (uxConfig != null && uxConfig.VariableWinSpeed)
                    rate = (float)UserManager.Instance.User.BetAmount;

                WinTween = new Sequence();
                WinTween.Append(HOTween.To(this, (float)rate, new TweenParms()
                                .Prop("Win", new PlugDouble(newValue))
                                .SpeedBased()));
                WinTween.Play();
            }
        }
    }

    /// <summary>
    /// Snaps Win to its pending target.
    /// </summary>
    public override void CompleteUpdateWin()
    {
        if (WinTween != null)
        {
            WinTween.Complete();
        }
    }

    public override void UpdateBetButton(bool canIncrease, bool canDecrease)
    {
    }
    
    public override void UpdateCreditText(double credits)
    {
        // tk2d text meshes only rebuild their geometry after Commit.
        CreditDisplay.text = Util.CreditFormat(credits, false, false);
		CreditDisplay.Commit();
    }

    public override void UpdateWinText(double win)
    {
        // Formatted once and shared by the main display and the bottom override.
        string s = Util.CreditFormat(win, false, false);

        WinDisplay.text = s;
		WinDisplay.Commit();

        WinDisplayProgressive.text = Util.CreditFormat(win, false, false);
        WinDisplayProgressive.Commit();

        if (BottomUIOverride != null)
        {
            BottomUIOverride.UpdateWinDisplay(s);
        }
    }

    public override void UpdateBetText(double bet)
    {
        string s = Util.CreditFormat(bet, false, false);

        // The same string goes to the normal and progressive bet displays, so both stay in step
        // whichever one is visible.
        BetDisplay.text = s;
		BetDisplay.Commit();

        BetDisplayProgressive.text = s;
        BetDisplayProgressive.Commit();

        if (BottomUIOverride != null)
        {
            BottomUIOverride.UpdateBetDisplay(s);
        }
    }
        

    /// <summary>
    /// All spin-related text objects are hidden first, so a state that is not matched leaves them
    /// hidden and only forwards to the override. SetState takes 0 for default, 1 for autospin and 2
    /// for free spins.
    /// </summary>
    public override void SetSpinButtonState(string state, string freeSpinText = "")
    {
        AutoSpinTextObject.SetActive(false);

        if (FreeSpinButtonText != null)
        {
            FreeSpinButtonText.gameObject.SetActive(false);
        }
        SpinTextObject.SetActive(false);

        switch (state)
        {
            case BaseMachineSpecificUI.SPIN_BUTTON_STATE_DEFAULT:

                // Returning to the default state hands sleep handling back to StartReenableSleep.
                // The two spinning states cancel it and keep the screen awake.
                StartReenableSleep();
                SpinImageButton.SetState(0);
                BetLabel.text = "BET";
                BetLabelProgressive.text = "BET";

                string betText = Util.CreditFormat(Bet, false, false);

                BetDisplay.text = betText;
                BetDisplayProgressive.text = betText;

                // Each state gets a fixed gray digit pattern: seven digits for bet amounts and
                // four for free spin counts.
                if (BetDisplayGrayText != null)
                    BetDisplayGrayText.text = "0,000,000";

                if (BetDisplayGrayTextProgressive != null)
                    BetDisplayGrayTextProgressive.text = "0,000,000";

                break;
            case BaseMachineSpecificUI.SPIN_BUTTON_STATE_FREESPIN:
                if (FreeSpinButtonText != null)
                {
                    FreeSpinButtonText.gameObject.SetActive(true);
                    FreeSpinButtonText.text = freeSpinText;
                    FreeSpinButtonText.Commit();
                }

                CancelReenableSleep();
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                SpinImageButton.SetState(2);
                BetLabel.text = "FREE SPINS";
                BetLabelProgressive.text = "FREE SPINS";

                // During free spins the bet field shows the free spin text instead of a credit
                // amount.
                BetDisplay.text = freeSpinText;
                BetDisplayProgressive.text = freeSpinText;

                if (BetDisplayGrayText != null)
                    BetDisplayGrayText.text = "0,000";

                if (BetDisplayGrayTextProgressive != null)
                    BetDisplayGrayTextProgressive.text = "0,000";
                break;
            case BaseMachineSpecificUI.SPIN_BUTTON_STATE_AUTOSPIN:
                CancelReenableSleep();
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                SpinImageButton.SetState(1);
                BetLabel.text = "BET";
                BetLabelProgressive.text = "BET";

                string betText6x = Util.CreditFormat(Bet, false, false);

                BetDisplay.text = betText6x;
                BetDisplayProgressive.text = betText6x;

                if (BetDisplayGrayText != null)
                    BetDisplayGrayText.text = "0,000,000";

                if (BetDisplayGrayTextProgressive != null)
                    BetDisplayGrayTextProgressive.text = "0,000,000";

                break;
        }

        if (BottomUIOverride != null)
        {
            // Bet is passed along so the override can render the same amount.
            BottomUIOverride.SetSpinButtonState(state, freeSpinText, Bet);
        }
    }

    public override void ShowProgressiveUI()
    {
        base.ShowProgressiveUI();

        // When progressives are enabled, the non-progressive UI stays visible only if UXConfig
        // exists and has DeluxeProgressives set.
        if (IsProgessiveEnabled)
        {
            UXConfig uxConfig = PlatformConstants.GetConfig<UXConfig>();
            bool enabled = uxConfig != null ? uxConfig.DeluxeProgressives : false;
            NonProgressiveUI.SetActive(enabled);
        }
        else
        {
            NonProgressiveUI.SetActive(true);
        }
    }

    public override void HideProgressiveUI()
    {
        base.HideProgressiveUI();

        // Hiding progressives always brings back the non-progressive UI.
        NonProgressiveUI.SetActive(true);
    }

    /// <summary>
    /// Does nothing unless both containers are assigned. The min bet text is updated even when the
    /// panel ends up hidden.
    /// </summary>
    public void UpdateDailyChallenges()
    {
        if (ChallengeContainer != null && DailyChallengeContainer != null)
        {
            UpdateDailyMinBetText(UserManager.Instance.User.BetAmount);

            if (ChallengeManager.Instance.VisibleChallenges.Count > 0)
            {
                int completed = ChallengeManager.Instance.GetCompletedRepeatableChallenges(UserManager.Instance.User);
                int total = Engine.GameConfig.Instance.ManagedGameConfig.DailyChallengeRequiredNum;

                ChallengeContainer.SetActive(false);
                DailyChallengeContainer.SetActive(true);
                // Removing the handler before adding it keeps a single subscription across
                // repeated refreshes.
                DailyChallenge.OnClick -= DailyChallengeOnClick;
                DailyChallenge.OnClick += DailyChallengeOnClick;
                DailyChallengeCompleted.text = completed + string.Empty;
                DailyChallengeTotal.text = "/" + total;

                if (BottomUIOverride != null)
                {
                    BottomUIOverride.UpdateDailyChallenges(completed, total);
                }

                // For example, 3 completed out of 3 required hides the panel after its counts have
                // been written.
                if (completed >= total)
                {
                    HideDailyChallenges();
                }
            }
            else
            {
                HideDailyChallenges();
            }
        }
    }

    public void HideDailyChallenges()
    {
        if (DailyChallengeContainer != null)
        {
            DailyChallengeContainer.SetActive(false);
        }

        if (BottomUIOverride != null)
        {
            BottomUIOverride.HideDailyChallenges();
        }
    }

    /// <summary>
    /// Uses only the first minimum bet of the first in-progress challenge, and leaves the text
    /// unchanged when there is none. With a MinBets[0] of 5000 and a bet of 1000 it shows "Min Bet:
    /// 5000"; a bet of 5000 or more clears it.
    /// </summary>
    public void UpdateDailyMinBetText(double newBet)
    {
        Challenge challenge = ChallengeManager.Instance.GetFirstInProgressChallenge(UserManager.Instance.User);
        
        if (challenge != null && DailyChallengeMinBet != null)
        {
            double minBet = challenge.MinBets[0];
            
            if (newBet < minBet)
            {
                DailyChallengeMinBet.text = "Min Bet: " + challenge.MinBets[0];
            }
            else
            {
                DailyChallengeMinBet.text = string.Empty;
            }

            if (BottomUIOverride != null)
            {
                BottomUIOverride.UpdateDailyMinBetText(DailyChallengeMinBet.text);
            }
        }
    }

    public void DailyChallengeOnClick()
    {
        // Passes this class name as the dialog's source.
        ChallengeManager.Instance.InitChallengeDialog(UI, null, "ClassicMachineSpecificUI", null, false);
    }

    /// <summary>
    /// The source string tells the dialog which control opened it.
    /// </summary>
    private void UIShowVIPMemberDialogCardButton()
    {
        UIShowVIPMemberDialog("MachineCardButton");
    }

    private void UIShowVIPMemberDialogButton()
    {
        UIShowVIPMemberDialog("MachineButton");
    }

    /// <summary>
    /// The dialog hides the slot card while it is open and restores it on close. The close handler
    /// is attached to each dialog it creates.
    /// </summary>
    public override VIPMemberDialog UIShowVIPMemberDialog(string source, bool showIntro = false)
    {
        VIPMemberDialog vipMemberDialog = UI.ShowVIPMemberDialog(showIntro, Vector3.zero, source, VIPMemberDialog.AnimationType.CardSlot, VIPMemberDialogOnOpen);
        vipMemberDialog.OnDialogClosed += VIPMemberDialogOnClose;

        return vipMemberDialog;
    }

    public void VIPMemberDialogOnOpen()
    {
        VIPCardHolderCard.SetActive(false);
    }

    public void VIPMemberDialogOnClose()
    {
        VIPCardHolderCard.SetActive(true);
    }

    /// <summary>
    /// Throws when VIPConfig is absent, so the VIP branch of Init requires it. The next tier index
    /// is clamped to the last tier.
    /// </summary>
    public override void UpdateVIPUI(bool levelChanged = false)
    {
        int tier = VIPUserEx.CalculateVIPTier(UserManager.Instance.User);

        User user = UserManager.Instance.User;
        VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
        if (vipConfig == null)
        {
            throw new InvalidOperationException("VIPConfig not defined to show VIPMemberDialog");
        }

        double tierPoints = VIPUserEx.GetVIPPoints(user);
        int vipTier = VIPUserEx.CalculateVIPTier(user, vipConfig.Tiers);

        VIPTier[] tiers = vipConfig.Tiers;

        int nextTier = vipTier + 1;

        if (nextTier >= tiers.Length)
        {
            nextTier = tiers.Length - 1;
        }

        VIPTier currentTierConfig = tiers[vipTier];
        VIPTier nextTierConfig = tiers[nextTier];
        int levelGap = nextTierConfig.PointRequirement - currentTierConfig.PointRequirement;
        float percent = 1f;

        // At the top tier both requirements match, the gap is 0, and the bar stays full.
        if (levelGap != 0)
        {
            // With requirements of 1000 and 5000 and 3000 points, percent is 0.5, giving half the
            // bar and the text "3,000 / 5,000". Points are truncated to int first.
            percent = (float)((int)tierPoints - currentTierConfig.PointRequirement) / (float)levelGap;
        }

        VIPLevelText.text = string.Format("{0:#,###0}", tierPoints) + " / " +  string.Format("{0:#,###0}", nextTierConfig.PointRequirement);
        VIPLevelBar.transform.localScale = new Vector3(percent, 1f, 1f);

        // The card is only rebuilt when the tier may have changed, not on every point update.
        if (levelChanged && VIPCardHolderCardInstance != null)
        {
            VIPCardHolderCardInstance.Init(user);
        }
    }
    
    /// <summary>
    /// The previous flight is completed before the pose is captured. Its OnComplete restores the
    /// original pose, so the values saved below are the resting ones rather than a mid-flight pose.
    /// </summary>
    public void TriggerMachineEventResourceDoober()
    {
        if (MachineEventResourceDooberTween != null)
        {
            MachineEventResourceDooberTween.Complete();
            MachineEventResourceDooberTween = null;
        }

        MachineEventResourceDoober.gameObject.SetActive(true);

        Quaternion originalRotation = MachineEventResourceDoober.transform.localRotation;
        Vector3 originalPosition = MachineEventResourceDoober.transform.localPosition;

        // The target is offset 25 units on x and y from the resource text's world position,
        // keeping the doober's own z.
        Vector3 endPosition = new Vector3(MachineEventTopResourceText.transform.position.x + 25f,
                                          MachineEventTopResourceText.transform.position.y + 25f,
                                          originalPosition.z);

        // The rotation is relative, so each flight adds 1.5 turns.
        MachineEventResourceDooberTween = HOTween.To(MachineEventResourceDoober.transform, 1f, new TweenParms()
            .Prop("localRotation", Quaternion.Euler(0, 0, 540), true)
            .Prop("localPosition", endPosition)
            .Ease(EaseType.EaseInOutCirc)
            .OnComplete(() => 
            {
                MachineEventResourceDoober.gameObject.SetActive(false);
                MachineEventResourceDoober.transform.localRotation = originalRotation;
                MachineEventResourceDoober.transform.localPosition = originalPosition;

                // After the doober lands, it is hidden and reset, and the bottom event display is
                // refreshed.
                UpdateMachineEventUI(false);
            })
            .Ease(EaseType.EaseInCubic));

        ActiveMachineEvent.PlaySound(MachineEventSound.RESOURCE_DROP);
    }

    /// <summary>
    /// Refreshes the display with both flag values in turn.
    /// </summary>
    public void UpdateMachineEventUIAll()
    {
        UpdateMachineEventUI(true);
        UpdateMachineEventUI(false);
    }

    /// <summary>
    /// Needs both the top and bottom event objects. The click handler is added or removed to match
    /// whether CurrentMachine has an active event.
    /// </summary>
    private void SetupMachineEventUI()
    {
        MachineEventTopOriginalColors = new Dictionary<int, Color>();
        
        if (MachineEventTop != null && MachineEventBottom != null)
        {
            if (MachineEventManager.Instance.IsFeatureEnabled())
            {
                ActiveMachineEvent = MachineEventManager.Instance.GetActiveEventForMachine(CurrentMachine);

                if (ActiveMachineEvent != null)
                {
                    MachineEventTop.OnClick += OnMachineEventTopClicked;
                    MachineEventTop.gameObject.SetActive(true);
                    MachineEventBottom.SetActive(true);
                }
                else
                {
                    MachineEventTop.OnClick -= OnMachineEventTopClicked;
                    MachineEventTop.gameObject.SetActive(false);
                    MachineEventBottom.SetActive(false);
                }

                // Runs whenever the feature is enabled, including when no event is active.
                UpdateMachineEventUIAll();
            }
            else
            {
                MachineEventTop.gameObject.SetActive(false);
                MachineEventBottom.SetActive(false);
            }
        }
    }

    /// <summary>
    /// While the ready tween runs, a click restores the scale, stops the pulse and attempts the
    /// bonus. Otherwise the click opens the event info dialog.
    /// </summary>
    private void OnMachineEventTopClicked()
    {
        if (MachineEventReadyTween != null)
        {
            MachineEventTop.transform.localScale = MachineEventTopOriginalScale;
            MachineEventReadyTween.Kill();
            MachineEventReadyTween = null;
            MachineEventManager.Instance.TriggerBonusAttempt(CurrentMachine);
        }
        else
        {
            MachineEventManager.Instance.ShowInfoDialogForMachine(CurrentMachine);
        }
    }
}
