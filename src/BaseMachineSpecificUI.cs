/*
 * Runs the shared heads-up display of a slot machine screen in Unity: credit, bet and win
 * readouts, the spin and bet buttons, a timed challenge progress bar, progressive jackpot readouts
 * and toasters, a mastery toaster and piggy bank coin sprays. Start calls Init, which finds the
 * scene's UILogic, wires the buttons to its handlers and subscribes to ChallengeManager events;
 * OnDestroy removes those subscriptions. Most animated values are HOTween tweens that target this
 * component's own properties by string name (Credits, ChallengeProgress, ChallengeGlowAlpha,
 * JackpotTweenValue), and each of those setters redraws its text, so every tween step updates the
 * screen. When a bottom UI override prefab has been set before Init, it is instantiated under
 * BottomUIAnchor, the default BottomUI is hidden, and win, bet and challenge updates are forwarded
 * to the override as well. Subclasses change behaviour through the virtual hooks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;
using Engine;
using Wellezo.Economy;

public abstract class BaseMachineSpecificUI : MonoBehaviour
{
	protected BaseMachineSpecificUI() {}
	[Header("BASE UI ELEMENTS")]

  public GameObject BottomUIAnchor;
  /// <summary>
  /// Instance created by InitBottomUIOverride from BottomUIOverrideGO; while it is null, every
  /// forwarding call in this class is skipped and the built-in displays act alone.
  /// </summary>
  public BaseBottomUI BottomUIOverride;
  /// <summary>
  /// Prefab that Init instantiates when non-null. SetBottomUIOverride must assign it before Start
  /// runs, or Init finds it null and no override is created.
  /// </summary>
  public GameObject BottomUIOverrideGO;
  public string BottomUIText;
  
  /// <summary>
  /// Only passed on to BaseBottomUI.InitOverrideUI; it may be null because SetBottomUIOverride
  /// defaults it to null.
  /// </summary>
  private GenericMachineBuilder Builder;

	public tk2dUIItem DoubleOrNothingButton;
	public tk2dUIItem WatchToEarnButton;

	public BasicFeatureUI BasicFeatureUI
	{
		get;
		set;
	}
	
	public tk2dTextMesh CreditDisplay;
	public tk2dTextMesh BetDisplay;
	public tk2dTextMesh WinDisplay;

	public tk2dSprite MachineHUD;

	public tk2dUIItem AchievementButton;

	public tk2dTextMesh FireText, WaterText, LightningText;

	public GameObject AchievementUI;
	public GameObject MachineLevelUIHolder;
	public DooberEmitter MachineCreditEmitter;

	public LevelUI LevelUI;
	public LevelUI MachineLevelPlayerXPUI;
	public MachineLevelUI MachineLevelUI;

	public DooberEmitter SpinDooberEmitter;

	public DooberEmitter BetDooberEmitter;

  public tk2dTextMesh MiniJackpot;
  public tk2dTextMesh MajorJackpot;
  public tk2dTextMesh GrandJackpot;
  
  public GameObject ProgressiveUI;
  public GameObject GreenProgressiveToaster;
  public tk2dTextMesh GreenProgressiveToasterDescText;
  public GameObject RedProgressiveToaster;
  public tk2dTextMesh RedProgressiveToasterDescText;
  public tk2dTextMesh RedProgressiveToasterBetText;
  
  /// <summary>
  /// Gates ModifyProgressiveUI and both SetProgressiveUI methods, which return at once while it is
  /// false; InitProgressives sets it from GameLogic for the named machine.
  /// </summary>
  public bool IsProgessiveEnabled;
  
  public Color MiniJackpotColor;
  public Color MajorJackpotColor;
  public Color GrandJackpotColor;
  
  /// <summary>
  /// Minimum bet that qualifies for the progressive jackpot, loaded in InitProgressives. Until then
  /// it stays 0, so every bet of zero or more counts as qualifying.
  /// </summary>
  private double ProgressiveMinQualifyingBet;
  
  public ProgressiveJackpotMachineGUI MachineProgressiveJackpotGUI;
  
	/// <summary>
	/// Tooltip created in Init from BetTooltipPrefab and parented to this object's parent rather
	/// than to this object, which is why OnDestroy destroys it explicitly.
	/// </summary>
	public BetTooltip BetTooltipInstance { get; private set; }
	public MachineMasteryUIWidget MasteryWidget;

	public tk2dSlicedSprite SpinButtonArt;
	public tk2dTextMesh FreeSpinButtonText;
	public GameObject SpinTextObject;
	public GameObject AutoSpinTextObject;

	public AudioClip SpinAudio;
	public AudioSource SpinAudioSrc;

	public tk2dUIItem SaleHUDButton;
	public tk2dTextMesh SaleHUDButtonText;

	public tk2dUIItem BetAddButton;
	public tk2dUIItem BetSubtractButton;
	public tk2dUIItem AddCreditesButton;
	public tk2dUIItem MenuButton;
	public tk2dUIItem MenuButtonSM;
	public tk2dUIItem SpinButton;

	public tk2dTextMesh MessageText;

	public tk2dUIItem ChallengeUI;
	public GameObject ChallengeProgressBar;
	public tk2dTextMesh ChallengeProgressPercent;
	public tk2dTextMesh ChallengeIneligibleText;
	public tk2dSlicedSprite ChallengeProgressSprite;
	public tk2dSlicedSprite ChallengeProgressGlow;

	public BetTooltip BetTooltipPrefab;

	/// <summary>
	/// These three strings are the only states SetSpinButtonState recognises; any other value hides
	/// all spin labels and leaves the art and sleep timeout unchanged.
	/// </summary>
	public const string SPIN_BUTTON_STATE_DEFAULT = "default";
	public const string SPIN_BUTTON_STATE_FREESPIN = "freespin";
	public const string SPIN_BUTTON_STATE_AUTOSPIN = "autospin";

	protected UILogic UI;

	public Engine.SlotConfig SlotConfig { get; set; }
  
  void Start()
  {
    // Init does the wiring here rather than in Awake, so setup calls such as SetBottomUIOverride
    // made right after instantiation still take effect.
    Init();
  }
  
  /// Call from children UIs if a custom init for progressives is wanted.
  public void InitProgressives(string machineName)
  {
    // Both branches end by setting visibility, so calling this again for a different machine
    // switches the progressive readouts on or off to match.
    IsProgessiveEnabled = GameLogic.IsMachineProgressive(machineName);
    if (IsProgessiveEnabled)  
    {
      // The minimum bet is stored before UpdateProgressiveUI and ShowProgressiveUI run, so later
      // ModifyProgressiveUI calls compare bets against this machine's threshold.
      ProgressiveMinQualifyingBet = GameConfig.Instance.GetProgressiveConfigForMachine(machineName).MinBet;
      UpdateProgressiveUI(machineName);
      if(MachineProgressiveJackpotGUI != null)
      {
        MachineProgressiveJackpotGUI.Init(SlotConfig);
      }
      ShowProgressiveUI();
    }
    else
    {
      HideProgressiveUI();
    }
  }

	public virtual string GetType() {
		return string.Empty;
	}

	public virtual void Init()
	{
		// Every button handler below is bound to this UILogic instance, so one must exist in the
		// scene when Init runs.
		UI = FindObjectOfType(typeof(UILogic)) as UILogic;

    if(BottomUIOverrideGO != null)
    {
      // This runs before the challenge and sale setup further down, so BottomUIOverride already
      // exists when those steps forward state to it.
      InitBottomUIOverride();
    }

		BetAddButton.OnDown += new Action(UI.UIAddBet);
		BetSubtractButton.OnDown += new Action(UI.UISubBet);
		if (AddCreditesButton != null) {
			AddCreditesButton.OnUp += new Action(UI.UIShowPurchaseDialog);
		}
		MenuButton.OnUp += new Action(UI.UIMenu);
		if (MenuButtonSM != null) {
			MenuButtonSM.OnUp += new Action(UI.UIMenu);
			// The compact menu button replaces the normal one only when the experiment value is
			// exactly 1 and MenuButtonSM is assigned; without MenuButtonSM the normal button keeps
			// its prefab visibility.
			if (UserManager.Instance.GetExperiment("PiggyBank") == 1) {
				MenuButton.gameObject.SetActive(false);
				MenuButtonSM.gameObject.SetActive(true);
			} else {
				MenuButton.gameObject.SetActive(true);
				MenuButtonSM.gameObject.SetActive(false);
			}
		}

		if (SpinButton != null) {
			// Delegates run in subscription order, so UILogic's spin handler runs before this
			// class's OnSpinDown or OnSpinUp hook on each press and release.
			SpinButton.OnDown += new Action(UI.UISpin_Down);
			SpinButton.OnDown += new Action(OnSpinDown);
			SpinButton.OnUp += new Action(UI.UISpin_Up);
			SpinButton.OnUp += new Action(OnSpinUp);
		}

		if (DoubleOrNothingButton != null) {
			DoubleOrNothingButton.gameObject.SetActive(false);
		}

		if (SaleHUDButton != null) {
			SaleHUDButton.OnClick += new Action(UI.UIShowPurchaseDialog);
		}

		if (ChallengeUI != null) {
			ChallengeUI.OnClick += new Action(ChallengeUI_OnClick);
		}

		if (BetTooltipPrefab != null) {
			BetTooltipInstance = Instantiate(BetTooltipPrefab) as BetTooltip;
			BetTooltipInstance.gameObject.SetActive(false);
			// Reparenting to this object's parent keeps the tooltip a sibling of this UI rather
			// than a child of it.
			BetTooltipInstance.transform.parent = transform.parent;
		}

		// Captures the prefab's jackpot text colors now, before SetProgressiveUIRed can overwrite
		// them with red.
		CheckJackpotColors();
		InitSaleButton();

		ChallengeManager.Instance.OnChallengeProgress += new Action<Challenge, double, double>(OnChallengeProgress);
		ChallengeManager.Instance.OnChallengeCompleted += new Action<Challenge>(OnChallengeCompleted);
		ChallengeManager.Instance.OnChallengeRedeemed += new Action<Challenge>(OnChallengeRedeemed);

		if (ChallengeProgressSprite != null) {
			// The sprite's starting size is kept as the full-bar size; the ChallengeProgress
			// setter scales its width from this, and skips resizing while the stored width is 0.
			ChallengeProgressBarDimensions = ChallengeProgressSprite.dimensions;
		}
		if (ChallengeUI != null) {
			// Hiding first makes UpdateChallengeUI see a state change whenever a challenge
			// applies, so ShowChallengeUI and its slide-in run on the first update.
			ChallengeUI.gameObject.SetActive(false);
		}
		UpdateChallengeUI();

		if (MasteryToaster != null) {
			// The prefab position is remembered as the shown position; HideMasteryToaster then
			// parks the toaster 100 units above it with no animation.
			MasteryToasterPosition = MasteryToaster.gameObject.transform.localPosition;
			HideMasteryToaster(true);
		}
	}

  /// <summary>
  /// Only stores its arguments; Init later instantiates the prefab, so this must be called before
  /// Start.
  /// </summary>
  public void SetBottomUIOverride(BaseBottomUI bottomUIOverride , string bottomUIText, GenericMachineBuilder builder = null)
  {
    BottomUIOverrideGO = bottomUIOverride.gameObject;
    BottomUIText = bottomUIText;
    Builder = builder;
  }

  public void InitBottomUIOverride()
  {
    var overrideUIObject = Util.InstantiateOnParent(BottomUIOverrideGO, 
                                                    BottomUIAnchor.gameObject.transform);
    BottomUIOverride = overrideUIObject.GetComponent<BaseBottomUI>();
    
    // The override receives this component, so it can call back into this UI.
    BottomUIOverride.InitOverrideUI(this, BottomUIText, Builder);
    
    // The default bottom bar is turned off once the override is in place, so only one bottom bar
    // is visible.
    ShowBottomUI(false);
  }

	public virtual void OnSpinDown() {
	}

	public virtual void OnSpinUp() {
		// The previous spin sound is stopped and handed back to the audio manager before a new one
		// starts, so repeated releases of the spin button do not stack sounds.
		if (SpinAudioSrc != null) {
			SpinAudioSrc.Stop();
			SlotsAudioManager.Instance.KillAudioSource(SpinAudioSrc);
		}

		if (SpinAudio != null) {
			SpinAudioSrc = SlotsAudioManager.Instance.PlayUnique(SpinAudio);
		}
	}

	public void ShowTournamentUI() {
		if (UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null) {
			UI.TournamentWindow.gameObject.SetActive(true);
		}
	}

	public void HideTournamentUI() {
		if (UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null) {
			UI.TournamentWindow.gameObject.SetActive(false);
		}
	}

	public enum SpinImageState {
		Default,
		AutoSpin,
		FreeSpin
	}

	// Will hide the BottomUI prefab
	public void ShowBottomUI(bool show) {
		// A missing BottomUI is reported only on a hide request; a show request on a missing
		// object returns silently.
		if (BottomUI == null) {
			if (!show) {
				Debug.LogError("BaseMachineSpecificUI.BottomUI is not wired up in the UI Prefab. Unable to hide.");
			}
			return;
		}

		BottomUI.SetActive(show);
	}

	#region Challenge UI

	float challengeGlowAlpha = 0f;
	/// <summary>
	/// HOTween drives this property by the string "ChallengeGlowAlpha", so renaming it silently
	/// breaks the glow fades. The override's glow is updated only when the local glow sprite is
	/// assigned.
	/// </summary>
	public float ChallengeGlowAlpha {
		get { return challengeGlowAlpha; }
		set {
			challengeGlowAlpha = value;
			if (ChallengeProgressGlow != null) {
				ChallengeProgressGlow.color = new Color(1f, 1f, 1f, value);
				if (BottomUIOverride != null)
				{
					BottomUIOverride.SetChallengeGlowAlpha(value);
				}
			}
		}
	}

	double challengeProgress = 0d;
	public double ChallengeProgress 
	{
		get { return challengeProgress; }
		// Percent is progress divided by ChallengeGoal, or 0 when the goal is 0. For example,
		// progress 250 against a goal of 1000 gives 0.25, a bar a quarter of the stored full width
		// and the text "25%". Math.Floor means 999 of 1000 shows "99%" rather than rounding up.
		// Also driven by name from HOTween in OnChallengeProgress.
		set {
			challengeProgress = value;
			float percent = 0f;
			if (ChallengeGoal != 0d) {
				percent = (float)(challengeProgress / ChallengeGoal);
			}
			if (ChallengeProgressBarDimensions.x > 0f) {
				ChallengeProgressSprite.dimensions = new Vector2(ChallengeProgressBarDimensions.x * percent, ChallengeProgressBarDimensions.y);
				ChallengeProgressGlow.dimensions = new Vector2(ChallengeProgressBarDimensions.x * percent, ChallengeProgressBarDimensions.y);
			}

			if (ChallengeProgressPercent != null) {
				ChallengeProgressPercent.text = string.Format("{0:N0}%", Math.Floor(percent * 100));
				ChallengeProgressPercent.Commit();
			}

      if (BottomUIOverride != null)
			{
        BottomUIOverride.SetChallengeProgress(percent);
      }
		}
	}

	/// <summary>
	/// Full-size dimensions captured in Init; a width of 0 means no sprite was captured and bar
	/// resizing is skipped.
	/// </summary>
	protected Vector2 ChallengeProgressBarDimensions;
	/// <summary>
	/// Set by UpdateChallengeUI before ChallengeProgress is assigned, because the setter divides by
	/// it.
	/// </summary>
	protected double ChallengeGoal;

	/// <summary>
	/// The glow fade-out tween that runs after a bar animation finishes; it is null again once that
	/// fade completes or is killed.
	/// </summary>
	protected Holoville.HOTween.Tweener existingChallengeBarGrow;
	protected Holoville.HOTween.Tweener existingChallengeBarTween;
	/// <summary>
	/// Time the last bar animation finished, used by OnChallengeProgress to decide whether to
	/// interrupt a pending glow fade.
	/// </summary>
	protected DateTime challengeBarUpdateTime = DateTime.MinValue;

	/// <summary>
	/// While a glow fade is still pending, a new progress event is dropped if 2 seconds or more
	/// have passed since the last bar update; otherwise the fade is killed and the animation
	/// restarts. After a 1 second delay, the glow fades in over 0.2 seconds while the bar tweens to
	/// newProgress over 1 second; on completion the time is recorded and the glow fades out over
	/// 0.5 seconds. prevProgress is not read.
	/// </summary>
	void OnChallengeProgress(Challenge ch, double prevProgress, double newProgress) {
		if (existingChallengeBarGrow != null) {
			if ((DateTime.UtcNow - challengeBarUpdateTime).TotalSeconds >= 2) {
				return;
			}
			else {
				HOTween.Kill(existingChallengeBarGrow);
				existingChallengeBarGrow = null;
			}
		}

		HOTween.To(this, 0.2f, new TweenParms().Delay(1f).Prop("ChallengeGlowAlpha", 1f));
		existingChallengeBarTween = HOTween.To(this, 1f, new TweenParms().Delay(1f).Prop("ChallengeProgress", new Holoville.HOTween.Plugins.Core.PlugDouble(newProgress)).OnComplete(
			() => {
				existingChallengeBarGrow = null;
				challengeBarUpdateTime = DateTime.UtcNow;
				existingChallengeBarGrow = HOTween.To(this, 0.5f, new TweenParms().Prop("ChallengeGlowAlpha", 0f)
					.OnComplete(() => {
						existingChallengeBarGrow = null;
					})
				);
			}
		));
	}

	void OnChallengeCompleted(Challenge ch) {
		// Completion is shown by animating the bar to the full calculated goal through the same
		// path as normal progress, so the bar fills to 100%.
		OnChallengeProgress(ch, 0d, ChallengeManager.Instance.CalculateGoal(UserManager.Instance.User, ch));
	}

	/// <summary>
	/// Killing both tweens stops earlier animations from overwriting the value that
	/// UpdateChallengeUI has just set directly.
	/// </summary>
	void KillChallengeBarTweens() {
		if (existingChallengeBarGrow != null) {
			existingChallengeBarGrow.Kill();
		}
		if (existingChallengeBarTween != null) {
			existingChallengeBarTween.Kill();
		}
	}

	void OnChallengeRedeemed(Challenge ch) {
		// The challenge redemption dialog invokes this event
		// I'll just update UI here
		UpdateChallengeUI();
	}

	void ShowChallengeUI(bool showUI) {
		ChallengeUI.gameObject.SetActive(showUI);

    // In the V2 challenge experiment the panel starts 1000 units to the right and slides back to
    // its prefab position over 1 second, after a 0.5 second delay and with an overshooting ease.
    if (UserManager.Instance.GetExperiment("ChallengesV2UI") == 1 && showUI)
    {
      var origLocalPosition = ChallengeUI.gameObject.transform.localPosition;
      ChallengeUI.gameObject.transform.localPosition = new Vector3(origLocalPosition.x + 1000, origLocalPosition.y, origLocalPosition.z);
      HOTween.To(ChallengeUI.gameObject.transform, 1.0f, new TweenParms().Prop("localPosition", origLocalPosition).Ease(EaseType.EaseOutBack).Delay(0.5f));
    }

    if(BottomUIOverride != null)
     BottomUIOverride.ShowChallengeUI(showUI);
	}

	// Called after GameLogic fires OnMachineChanged
	public void UpdateChallengeUI() {
		// Does nothing before Init has found UILogic or when the prefab has no challenge panel.
		if (UI == null || ChallengeUI == null) {
			return;
		}

		GameLogic gameLogic = FindObjectOfType(typeof(GameLogic)) as GameLogic;

		// Used when no current machine is loaded; such a key matches a challenge only when the
		// challenge's target list is empty or contains "All".
		string machineKey = "SentinelPlaceholder";
		if (gameLogic != null && gameLogic.CurrentSlotMachine != null && gameLogic.CurrentSlotMachine.Config != null ) {
			machineKey = gameLogic.CurrentSlotMachine.Config.Name;
		}


		User user = UserManager.Instance.User;
		ChallengeManager challengeManager = ChallengeManager.Instance;

		Challenge challenge = challengeManager.ActiveChallenge;
		
		// A challenge applies to this machine when its target list is empty, contains "All" or
		// contains this machine's name. For example, targets {"All"} match every machine, while a
		// list holding one name matches only that machine.
		bool activeChallengeForThisMachine = challenge != null && (challenge.TargetMachines.Length == 0 || Array.IndexOf(challenge.TargetMachines, "All") != -1 || (Array.IndexOf(challenge.TargetMachines, machineKey) != -1));

		bool showUI = challenge != null && !challengeManager.IsCompleted(challenge) && activeChallengeForThisMachine; 

		// The panel is toggled only when the desired visibility differs from its current state, so
		// repeated calls (every Bet change makes one) do not replay the slide-in.
		if (ChallengeUI.gameObject.activeSelf != showUI) {
			ShowChallengeUI(showUI);
			if(BottomUIOverride != null)
			{
				BottomUIOverride.ShowChallengeUI(showUI);
			}
		}

		if (showUI) {
			// The goal must be set before ChallengeProgress is assigned below, because that setter
			// divides by it.
			ChallengeGoal = challengeManager.CalculateGoal(user, challenge);

			if (challengeManager.IsProgressEligible(user, challenge)) {
				if (ChallengeProgressGlow != null) {
					ChallengeGlowAlpha = 0f;
					ChallengeProgressGlow.gameObject.SetActive(true);
				}

				ChallengeProgressBar.SetActive(true);
				ChallengeProgressPercent.gameObject.SetActive(true);
				// Jumps the bar straight to the stored progress without animation, then the
				// following kill stops any queued tween from moving it afterwards.
				ChallengeProgress = challengeManager.GetProgress(user, challenge);

				KillChallengeBarTweens();

				ChallengeIneligibleText.gameObject.SetActive(false);

				if(BottomUIOverride != null)
				{
					BottomUIOverride.ShowChallengeProgress(true, 0);
				}
			}
			else {
				ChallengeProgressBar.SetActive(false);
				ChallengeProgressPercent.gameObject.SetActive(false);

				ChallengeIneligibleText.gameObject.SetActive(true);

				// An ineligible bet hides the bar and shows the minimum bet instead, formatted
				// with thousands separators and no decimals.
				ChallengeIneligibleText.text = string.Format("A MINIMUM BET OF {0:N0} IS REQUIRED FOR THE TIMED CHALLENGE", challengeManager.CalculateMinBet(user, challenge));

				if(BottomUIOverride != null)
				{
					BottomUIOverride.ShowChallengeProgress(false, challengeManager.CalculateMinBet(user, challenge));
				}

			}

			// The intro dialog is started only while the user lacks the per-challenge "seen" flag,
			// so it appears at most until that flag is set.
			if(!user.HasFlag("ChallengeDialogSeen_" + challenge.Key)) {
				ChallengeManager.Instance.InitChallengeDialog(UI, challenge, machineKey);
			}
		}
	}

	public void ChallengeUI_OnClick() 
	{
		// Opens nothing when no challenge is active; otherwise it queues the V2 or the classic
		// dialog, depending on the experiment, for the current machine's name.
		if (ChallengeManager.Instance.ActiveChallenge != null) {
			GameLogic gameLogic = FindObjectOfType(typeof(GameLogic)) as GameLogic;

			string machineKey = "SentinelPlaceholder";
			if (gameLogic != null && gameLogic.CurrentSlotMachine != null && gameLogic.CurrentSlotMachine.Config != null ) {
				machineKey = gameLogic.CurrentSlotMachine.Config.Name;
			}
      if (UserManager.Instance.GetExperiment("ChallengesV2UI") == 1) {
        TimedChallengeDialogV2 dlg = UI.DialogManager.CreateAndQueueDialog<TimedChallengeDialogV2>("TimedChallengeDialogV2", false, "DialogPrefabs/");
        dlg.Init(ChallengeManager.Instance.ActiveChallenge, machineKey);
      }
      else
      {
        TimedChallengeDialog dlg = UI.DialogManager.CreateAndQueueDialog<TimedChallengeDialog>("TimedChallengeDialog", false, "DialogPrefabs/");
        dlg.Init(ChallengeManager.Instance.ActiveChallenge, machineKey, true);
      }
		}
	}

	/// <summary>
	/// All three labels are hidden first, so exactly one label (or none, for an unknown state) is
	/// visible afterwards. Free and auto spins keep the screen awake indefinitely; the default
	/// state lets it sleep again after the 60 second delay in ReenableSleep.
	/// </summary>
	public virtual void SetSpinButtonState(string state, string freeSpinText = "") {
		if (AutoSpinTextObject != null) {
			AutoSpinTextObject.SetActive(false);
		}
		if (FreeSpinButtonText != null && FreeSpinButtonText.gameObject != null) {
			FreeSpinButtonText.gameObject.SetActive(false);
		}
		if (SpinTextObject != null) {
			SpinTextObject.SetActive(false);
		}

		switch(state) {
			case SPIN_BUTTON_STATE_DEFAULT:
          if(SpinButtonArt != null)
				  SpinButtonArt.SetSprite("ui_button_no_chrome_green");
          
				if (SpinTextObject != null) {
					SpinTextObject.SetActive(true);
				}
				StartReenableSleep();
				break;
			case SPIN_BUTTON_STATE_FREESPIN: // I only commit text for free spins, since that's the switch that can show up mid-spin
				if (SpinButtonArt != null) {
					SpinButtonArt.SetSprite("ui_button_no_chrome_blue");	
				}

				if (FreeSpinButtonText != null && FreeSpinButtonText.gameObject != null) {
					FreeSpinButtonText.gameObject.SetActive(true);
					FreeSpinButtonText.text = freeSpinText;
					FreeSpinButtonText.Commit();
				}
				CancelReenableSleep();
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				break;
			case SPIN_BUTTON_STATE_AUTOSPIN:
				if (SpinButtonArt != null) {
					SpinButtonArt.SetSprite("ui_button_no_chrome_yellow");	
				}
				if (AutoSpinTextObject != null) {
					AutoSpinTextObject.SetActive(true);
				}
				CancelReenableSleep();
				Screen.sleepTimeout = SleepTimeout.NeverSleep;
				break;
		}
	}

	#endregion

	#region UI related

	// Purely UI state based functions.
	public virtual void SetHighRollerUIState(bool enabled){
		// A Unity object tests false when unassigned or destroyed, so without AchievementUI
		// neither the panels nor the reel background change.
		if (AchievementUI) {
			if (enabled) {
				AchievementUI.gameObject.SetActive(true);
				LevelUI.gameObject.SetActive(false);
				MachineHUD.SetSprite("ui_highroller_reel_bg");
			} else {
				AchievementUI.gameObject.SetActive(false);
				LevelUI.gameObject.SetActive(true);
				MachineHUD.SetSprite("ui_reel_bg");
			}
		}
	}

	public void InitSaleButton() {
		if (SaleHUDButton == null || SaleHUDButton.gameObject == null) {
			return;
		}

		// Hidden by default, then shown only when a sale is active and the main purchase page
		// offers at least one package marked as a sale.
		SaleHUDButton.gameObject.SetActive(false);

		Sale activeSale = SaleManager.Instance.ActiveSale;

		if (activeSale != null && SaleHUDButtonText != null) {
			// The "p0" format multiplies by 100 and drops decimals, so a discount of 0.25 shows as
			// a whole-number percentage of 25.
			SaleHUDButtonText.text = string.Format("{0:p0}", activeSale.PercentageDiscount);
		}

		List<PurchasePackage> packages = PlatformConstants.PurchaseManager.GetPackagesForPage("MainPage", 6);

		bool showSale = SaleManager.Instance.ActiveSale != null && packages.Exists(package => package.Modifier == PurchasePackage.PackageModifier.Sale);
		SaleHUDButton.gameObject.SetActive(showSale);

		// Unity cannot start a coroutine on an inactive object, so the sale watcher only starts
		// when this object is active in the hierarchy.
		if (gameObject.activeInHierarchy) {
			StartCoroutine(SaleHUDButtonCheckCoroutine());
		}
	}

	/// <summary>
	/// Checks once per second and only ever hides the button when the sale ends; it never shows it
	/// again. It stops when the button is gone.
	/// </summary>
	private IEnumerator SaleHUDButtonCheckCoroutine() {
		while (true) {
			if (SaleHUDButton == null || SaleHUDButton.gameObject == null) {
				yield break;
			}

			if (SaleManager.Instance.ActiveSale == null) {
				SaleHUDButton.gameObject.SetActive(false);
			}

			yield return new WaitForSeconds(1f);
		}
	}

	public virtual void SetBetButtonStates(bool enabled) {
		tk2dSprite betAddSprite = BetAddButton.GetComponentInChildren<tk2dSprite>();
		tk2dSprite betSubtractSprite = BetSubtractButton.GetComponentInChildren<tk2dSprite>();

		ImageButton betAddButton = BetAddButton.GetComponent<ImageButton>();
		ImageButton betSubtractButton = BetSubtractButton.GetComponent <ImageButton>();

		// Disable ImageButton from handling mouse events
		betAddButton.ButtonObject.enabled = enabled;
		betSubtractButton.ButtonObject.enabled = enabled;

		// Show buttons based on whether or not they're a grayed out sprite or a whole button changing visibility
		if (enabled) {
			if(betAddSprite != null)
			{
				betAddSprite.color = Color.white;	
			}
			
			if (betSubtractSprite != null) {
				betSubtractSprite.color = Color.white;	
			}

			BetAddButton.gameObject.SetActive(true);
			BetSubtractButton.gameObject.SetActive(true);
		}
		else {
			// A sprite is tinted half-gray when disabled; a button without a child sprite is
			// hidden instead, and enabling turns both back to white and active.
			if (betAddSprite != null) {
				betAddSprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);	
			}
			else {
				BetAddButton.gameObject.SetActive(false);
			}

			if (betSubtractSprite != null) {
				betSubtractSprite.color = new Color(0.5f, 0.5f, 0.5f, 1f);	
			}
			else {
				BetSubtractButton.gameObject.SetActive(false);
			}
		}
	}

  /// <summary>
  /// Buttons with a sliced sprite switch between blue and gray art; those without one are shown or
  /// hidden by the flag.
  /// </summary>
  public virtual void UpdateBetButton(bool canIncrease, bool canDecrease)
  {
    tk2dSlicedSprite betAddSprite = BetAddButton.GetComponentInChildren<tk2dSlicedSprite>();
    tk2dSlicedSprite betSubtractSprite = BetSubtractButton.GetComponentInChildren<tk2dSlicedSprite>();

    if(betAddSprite != null)
    {
      betAddSprite.SetSprite(canIncrease ? "ui_button_no_chrome_blue" : "ui_button_no_chrome_gray");
    }
    else
    {
      BetAddButton.gameObject.SetActive(canIncrease);
    }
    
    if(betSubtractSprite != null)
    {
      betSubtractSprite.SetSprite(canDecrease ? "ui_button_no_chrome_blue" : "ui_button_no_chrome_gray");
    }
    else
    {
      BetSubtractButton.gameObject.SetActive(canDecrease);
    }
  }

	#endregion

	#region updating displays

	/// Updates your achievement resources (called from multiple state transitions
	public void UpdateAchievementResources(Engine.User User)
	{
		// Each readout shows the count of one named resource on the given user.
		FireText.text = User.GetResource("Fire").Count.ToString();
		WaterText.text = User.GetResource("Water").Count.ToString();
		LightningText.text = User.GetResource("Lightning").Count.ToString();
	}

	/// Updates your XP, with support for instant updates
	public void UpdateExp(double value, bool instant = false, float delay = 1f)
	{
		// After EnableMachineLevelUI has run, player XP goes to the machine-level panel's XP bar
		// instead of the standard level bar.
		LevelUI ui = LevelUI;
		if (ShowMachineLevelUI)
		{
			ui = MachineLevelPlayerXPUI;
		}

		if (instant)
		{
			ui.Exp = value;
		}
		else
		{
			ui.StartAnimation(value, delay);
		}
	}
    
	public void UpdateMachineExp(double value, bool instant = false)
	{
		// Machine XP is ignored while the machine-level panel is missing or not active in the
		// hierarchy.
		if(MachineLevelUI == null || !MachineLevelUI.gameObject.activeInHierarchy)
			return;

		if (instant)
		{
			MachineLevelUI.Exp = value;
		}
		else
		{
			MachineLevelUI.StartAnimation(value, 1f);
		}
	}
    
	/// <summary>
	/// Set only by EnableMachineLevelUI, and read by UpdateExp to choose which XP bar to update.
	/// </summary>
	protected bool ShowMachineLevelUI;

	protected Holoville.HOTween.Tweener CreditTween = null;
	/// Update credits with an interstate tween
	public virtual void UpdateCreditsManual(double value, double manualTime = 0, bool isSpeedBased = false)
	{
		// A running credit tween is jumped to its end value before a new one starts, so credits
		// never animate from a stale midpoint.
		if (CreditTween != null)
		{
			CreditTween.Complete();
			CreditTween = null;
		}

		double CreditDip = (value - Credits); 

		// With a time of zero or less no tween starts, so Credits stays at whatever the completed
		// tween left. When isSpeedBased is true, HOTween reads the time argument as units per
		// second rather than as a duration.
		if (manualTime > 0) {
			CreditTween = HOTween.To(this, (float)manualTime, isSpeedBased ? new TweenParms()
				.Prop("Credits", new Holoville.HOTween.Plugins.Core.PlugDouble(value))
				.SpeedBased() : new TweenParms()
				.Prop("Credits", new Holoville.HOTween.Plugins.Core.PlugDouble(value))
				.Ease(EaseType.Linear));
		}
	}
    
	/// Updates credits, handling amount, speed, and interstate tween time.
	public virtual void UpdateCredits(double value, bool instant = false, bool UseBetAmount = false)
	{
		double CreditDip = (value - Credits); 

		// On this path the rollup is speed based at one bet per second, and the speed is raised
		// for big wins so the rollup lasts at most 10 seconds. For example, bet 100 and a gain of
		// 5000 give a ratio of 50, so the speed becomes 500 per second and the rollup takes 10
		// seconds. A gain of 500 keeps speed 100 and takes 5 seconds.
		if (UseBetAmount || instant)
		{
			double betAmount = UserManager.Instance.User.BetAmount;
			double biggestWinRatio = (CreditDip / betAmount);

			// High (250x) wins were dragging on for almost 20 seconds, this adjusts the tween time if the win is big.
			if (biggestWinRatio > 10)
			{
				betAmount = CreditDip / 10;
			}

			// Decreases and instant updates skip animation and set Credits directly, which also
			// redraws the text.
			if (value < Credits || instant)
			{
				Credits = value;
			}
			else
			{
				UpdateCreditsManual(value, betAmount, true);
			}
		}
		else
		{
			// Time-based rollup: 5 seconds plus one second per 60000 credits gained, capped at 10.
			// For example, a gain of 120000 takes 7 seconds, while a gain of 600000 would be 15
			// and is capped to 10.
			double rollupSeconds = 5 + (CreditDip / 60000);
			if(rollupSeconds > 10)
			{
				rollupSeconds = 10;
			}

			UpdateCreditsManual(value, rollupSeconds, false);
		}
	}

	/// <summary>
	/// Kill stops the credit tween where it is, unlike Complete, so the displayed value stays at
	/// its current midpoint.
	/// </summary>
	public virtual void CompleteUpdateCredits()
	{
		if (CreditTween != null)
		{
			CreditTween.Kill();
		}

		StopUpdateCreditsAnimations();
	}

	public virtual void StartUpdateCreditsAnimations(double amount, bool isSecondaryMachine)
	{
		
	}

	public virtual void StopUpdateCreditsAnimations()
	{

	}

	public double WinAmount { get; set; }

	/// <summary>
	/// Pulse animation on the win readout; UpdateWin and FlashWin both complete any previous one
	/// before starting their own.
	/// </summary>
	protected Holoville.HOTween.Sequence WinTween = null;

	/// <summary>
	/// With delta true the value is added to the current win, otherwise it replaces it. A non-zero
	/// result pulses the win readout to 1.2 scale and back, 0.15 seconds each way.
	/// </summary>
	public virtual void UpdateWin(double value, bool delta = false, bool instant = false, float manualTime = 0f)
	{
		if (WinTween != null)
		{
			WinTween.Complete();
		}

		if (!delta)
		{
			Win = value;
		}
		else
		{
			Win += value;
		}

		// Kept equal to Win after every update, so readers get the total without depending on the
		// Win setter.
		WinAmount = Win;

		if (Win != 0)
		{
			WinTween = new Sequence();
	    	WinTween.Append(HOTween.To(WinDisplay.transform, 0.15f, new TweenParms()
	          .Prop("localScale", new Vector3(1.2f, 1.2f, 1.2f))
	          .Ease(EaseType.Linear)));
	    	WinTween.Append(HOTween.To(WinDisplay.transform, 0.15f, new TweenParms()
	          .Prop("localScale", new Vector3(1f, 1f, 1f))
	          .Ease(EaseType.Linear)));
		    WinTween.Play();
		}
	}

	/// <summary>
	/// The override's last-win box is cleared along with the main readout.
	/// </summary>
	public virtual void ResetWinAmount()
	{
		Win = 0;
		UpdateWinText(Win); //bug fix to clear the win textmesh when cancel spin
    
      	if(BottomUIOverride != null)
      	{
      	  BottomUIOverride.ResetLastWinBox();
    	}
	}

	public virtual void ResetMinimalWinAmount()
	{
    	if(BottomUIOverride != null)
    	{
      	  BottomUIOverride.ResetLastWinBox();
	      BottomUIOverride.EnterSecondaryMachineUpdateWinBoxLabel();
		}
	}

	public virtual void ExitFreeSpinWinLabel()
	{
		if (BottomUIOverride != null)
		{
			BottomUIOverride.ExitSecondaryMachineUpdateWinBoxLabel();
		}
	}

	public virtual void LastWinBoxLastPaid()
	{
		if (BottomUIOverride != null)
		{
			BottomUIOverride.LastWinBoxLastPaid();
		}
	}

	public virtual void EnterFreeSpinWinLavel()
	{
		if (BottomUIOverride != null)
		{
			BottomUIOverride.ResetLastWinBox();
		}
	}

	public virtual void CompleteUpdateWin()
	{
		if (WinTween != null)
		{
			WinTween.Complete();
			WinTween.Kill();
		}
	}

	/// <summary>
	/// Leaves a non-zero win on screen for 1 second, then sets Win to 0 through the setter so the
	/// text clears.
	/// </summary>
	public virtual void FlashWin()
	{
		if (WinTween != null)
		{
			WinTween.Complete();
			WinTween.Kill();
		}

		if (Win != 0)
		{
			WinTween = new Sequence();
			WinTween.AppendInterval(1f);
			WinTween.AppendCallback(() =>
			{
				Win = 0;
			});
			WinTween.Play();
		}
	}
	#endregion

	#region UI text elements

	/// Updates credits text given the current credits amount
	public virtual void UpdateCreditText(double credits)
	{
		// Text below 10,000,000 is kept at scale 6 or more and text at or above it at scale 5 or
		// less. For example, 12,345,678 drops a larger scale to 5, and 9,999,999 lifts a smaller
		// one to 6.
		CreditDisplay.text = Util.CreditFormat(credits, false, false, Util.DecimalFormat.NoDecimals);

		// If this is a monster-ass number, shrink it down a bit so it fits in the text field *sigh*
		if (credits >= 10000000) {
			if (CreditDisplay.scale.x > 5) {
				CreditDisplay.scale = new Vector3(5, 5, 5);
			}
		}
		else if (credits < 10000000) {
			if (CreditDisplay.scale.x < 6) {
				CreditDisplay.scale = new Vector3(6, 6, 6);
			}
		}

		CreditDisplay.Commit();
	}

	double credits = 0;

	public double Credits
	{
		get
		{
			return credits;
		}

		set
		{
			// Every assignment redraws the text, including each step of a HOTween tween driven by
			// the "Credits" name.
			credits = value;
			UpdateCreditText(credits);
		}
	}

	/// Updates win text given the current win amount (separated from credits text since they are 2 distinct concepts)
	public virtual void UpdateWinText(double win)
	{
		// Unlike credits, the win keeps optional decimals; the same formatted string goes to the
		// override so both displays match.
		string winString = Util.CreditFormat(win, false, false, Util.DecimalFormat.OptionalDecimals);

		// If this is a monster-ass number, shrink it down a bit so it fits in the text field *sigh*
		if (win >= 10000000) {
			if (WinDisplay.scale.x > 5) {
				WinDisplay.scale = new Vector3(5, 5, 5);
			}
		}
		else if (win < 10000000) {
			if (WinDisplay.scale.x < 6) {
				WinDisplay.scale = new Vector3(6, 6, 6);
			}
		}

		WinDisplay.text = winString;

		WinDisplay.Commit();
		
		if(BottomUIOverride != null)
		{
			BottomUIOverride.UpdateWinDisplay(winString);
		}
	}

	double win = 0;

	public double Win
	{
		get
		{
			return win;
		}

		set
		{
			win = value;
			UpdateWinText(win);
		}
	}

	public void FinalizeWin()
	{
		UpdateWinText(win);
	}

	/// Updates bet text given the current bet amount
	public virtual void UpdateBetText(double bet)
	{
		string betString = Util.CreditFormat(bet, true, true, Util.DecimalFormat.OptionalDecimals);
		
		// Bet text is sized by string length rather than by value: more than 5 characters caps the
		// scale at 5, and 5 or fewer raises it to at least 6.
		if (betString.Length > 5) {
			if (BetDisplay.scale.x > 5) {
				BetDisplay.scale = new Vector3(5, 5, 5);
			}
		}
		else if (betString.Length <= 5) {
			if (BetDisplay.scale.x < 6) {
				BetDisplay.scale = new Vector3(6, 6, 6);
			}
		}

		BetDisplay.text = betString;

		BetDisplay.Commit();
		
	if(BottomUIOverride != null)
		{
			BottomUIOverride.UpdateBetDisplay(betString);
		}
	}

	double bet = 0;

	public double Bet
	{
		get
		{
			return bet;
		}

		set
		{
			bet = value;
			UpdateBetText(value);
			// SetBet runs before UpdateChallengeUI, so the challenge panel refreshes, and rechecks
			// eligibility, after the manager has the new bet.
			ChallengeManager.Instance.SetBet(bet);
			UpdateChallengeUI();
		}
	}
	#endregion

	/// <summary>
	/// Any running credit or win animation is jumped to its end value, so a new spin starts from
	/// the final numbers, and the bet tooltip is hidden.
	/// </summary>
	public virtual void ClearForSpin()
	{
		if (CreditTween != null)
		{
			if (!CreditTween.isComplete)
			{
				CreditTween.Complete();
			}   
		}
        
		if (WinTween != null)
		{
			if (!WinTween.isComplete)
		    {
			    WinTween.Complete();
			}       
		}

		HideBetReminder();
	}

	public virtual void EnableMachineLevelUI(int rarity)
	{
		if(MachineLevelUIHolder == null)
			return;
        
		// Switches the HUD to machine-level mode: the machine panel replaces the standard level
		// bar, and later UpdateExp calls target the machine panel's XP bar.
		MachineLevelUI.Rarity = rarity;
		ShowMachineLevelUI = true;
		MachineLevelUIHolder.SetActive(true);
		LevelUI.gameObject.SetActive(false);
		MachineHUD.SetSprite("ui_highroller_reel_bg");
	}

	public void HideBetReminder() {
		if (BetTooltipInstance != null) {
			BetTooltipInstance.Hide();
		}
	}

	public void ShowBetReminder(bool showLevelRequirement = false, double bet = 0.0f) {
    // The managed config can turn the tooltip off entirely; it also does nothing when no tooltip
    // prefab was assigned.
    if (!GameConfig.Instance.ManagedGameConfig.ShowDiamondTooltip)
    {
      return;
    }

    if (BetTooltipInstance != null)
		{
			GameLogic gameLogic = FindObjectOfType(typeof(GameLogic)) as GameLogic;

			string machineKey = "None";
			if (gameLogic != null && gameLogic.CurrentSlotMachine != null && gameLogic.CurrentSlotMachine.Config != null )
			{
				machineKey = gameLogic.CurrentSlotMachine.Config.Name;
			}

			if(showLevelRequirement)
			{
				// When a higher bet needs a higher player level, the tooltip shows that level; a
				// result of 0 or less falls back to the diamond reward for the given bet.
				int newBetLevel = ConfigManager.Instance.GetLevelForNextBetIncrease(UserManager.Instance.User.Level.LevelNum);
				if(newBetLevel > 0)
				{
					BetTooltipInstance.ShowLevel(newBetLevel, SymbolViewPool.Instance.ExpValue);
				}
				else {
					// The reward is computed from the bet and this machine's XP multiplier; with
					// no current machine the multiplier is looked up under the key "None".
					double expReward = UserManager.Instance.User.GetExpRewardForSpin(bet, UserManager.Instance.GetExpMultiplier(machineKey));
					BetTooltipInstance.ShowDiamonds(expReward);
				}
			}
			else
			{
				double expReward = UserManager.Instance.User.GetExpRewardForSpin(bet, UserManager.Instance.GetExpMultiplier(machineKey));
				BetTooltipInstance.ShowDiamonds(expReward);
			}
		}
	}

	public void SetSpinButtonArt(string name)
	{
		SpinButtonArt.SetSprite(name);
	}

	public void HideFreeSpinCount(bool autospinning = false) {
		if (autospinning) {
			SetSpinButtonState(SPIN_BUTTON_STATE_AUTOSPIN);
		}
		else {
			SetSpinButtonState(SPIN_BUTTON_STATE_DEFAULT);
		}

		if (FreeSpinButtonText != null) {
			FreeSpinButtonText.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only coroutines started by name can be stopped by name, which is why ReenableSleep is
	/// started with a string below.
	/// </summary>
	public void CancelReenableSleep() {
		// Skipped while this object is inactive, when no coroutine could be running or started on
		// it.
		if (gameObject.activeSelf) {
			StopCoroutine("ReenableSleep");
		}
	}

	public void StartReenableSleep() {
		if (gameObject.activeSelf) {
			StopCoroutine("ReenableSleep");
			StartCoroutine("ReenableSleep");
		}
	}

	private IEnumerator ReenableSleep() {
		yield return new WaitForSeconds(60f);
		// After 60 seconds the device's own sleep setting is restored, undoing the NeverSleep set
		// for free spins and auto spins.
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		yield return null;
	}

	public void SpinExp(int count) {
		StartCoroutine(DelayedDooberSpray(count));
	}

    IEnumerator DelayedDooberSpray(int count)
    {
        // Waits two end-of-frame points before emitting.
        yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
        SpinDooberEmitter.Emit(count, 0.2f, Rect.MinMaxRect(-50, 100, 50, 40));
        yield return null;
    }

	private Holoville.HOTween.Tweener BankPulseTween;

	//Emits the golden doobers and starts a pulse animation after spining to add onto the piggy bank
    public void SpinBetDoober(int count) {
		// Runs only in the piggy bank experiment, when the bank component is on this same object
		// and this component is enabled. A full bank updates its coin stack and image without the
		// coin spray.
		if (UserManager.Instance.GetExperiment("PiggyBank") == 1) {
			PiggyBankLobbyLogic bankLogic = gameObject.GetComponent<PiggyBankLobbyLogic>();
			if (bankLogic != null && enabled) {
				if(!bankLogic.IsPiggyBankFull()){
					if (gameObject.activeSelf) {
						StartCoroutine(DelayedSpinBetDooberSpray(count));
					}
				}else{
					bankLogic.UpdateCoinStack();
					bankLogic.UpdateCurrentPiggyBankImage();
				}
			}
		}
    }

    IEnumerator DelayedSpinBetDooberSpray(int count)
    {

        yield return new WaitForEndOfFrame();
        // The bet doobers are emitted first, then the coin stack updates and the piggy icon
        // pulses.
        BetDooberEmitter.Emit(count, 0.2f, Rect.MinMaxRect(0, 0, 0, 0));
		
		PiggyBankLobbyLogic bankLogic = gameObject.GetComponent<PiggyBankLobbyLogic>();
		if(bankLogic != null) {
			bankLogic.UpdateCoinStack();
			// Completing the previous pulse first keeps its scale-back callback from running over
			// the new pulse.
			if (BankPulseTween != null) {
				BankPulseTween.Complete();
			}
			//Starts the scale pulse animation
			Vector3 unitVector = new Vector3(1.0f, 1.0f, 1.0f);
			Vector3 newScale = unitVector * 1.1f;
			// The icon is reset to unit scale, then after 1 second grows to 1.1 over 0.5 seconds
			// and shrinks back over another 0.5 seconds.
			bankLogic.PiggyIcon.transform.localScale = unitVector;
			BankPulseTween = HOTween.To(bankLogic.PiggyIcon.transform, 0.5f, new TweenParms()
				.Prop("localScale", newScale)
				.OnComplete(()=>{
					//Once the pulse to larger has finished we pulse back to normal
					HOTween.To(bankLogic.PiggyIcon.transform, 0.5f, new TweenParms()
					.Prop("localScale", unitVector));
				})
				.Delay(1.0f)
			);
		}
        yield return null;
    }

	public virtual void ShowMessage(string text)
	{
		if (MessageText == null)
		{
			return;
		}

		MessageText.text = text;
	}

	public virtual void ShowProgressiveUI()
	{  
    if(ProgressiveUI != null)
    {
      // Sets visibility from IsProgessiveEnabled rather than forcing it on, so on a
      // non-progressive machine this hides the readouts.
      ProgressiveUI.SetActive(IsProgessiveEnabled);
    }
    if(MachineProgressiveJackpotGUI != null)
    {
      MachineProgressiveJackpotGUI.SetActive(IsProgessiveEnabled);
    }
	}
  
  public virtual void HideProgressiveUI()
  {
    if(ProgressiveUI != null)
    {
      ProgressiveUI.SetActive(false);
    }
    
    if(MachineProgressiveJackpotGUI != null)
    {
      MachineProgressiveJackpotGUI.SetActive(false);
    }
  }
  
  /// Modify a progressive UI.
  ///
  /// If newBet is a qualifying qualifying bet and previousBet is not,
  /// or if newBet is not a qualifying bet but previousBet is,
  /// we fire off a toaster.
  ///
  /// Otherwise, we just make sure we use the correct base colors.
  public void ModifyProgressiveUI(double prevBet, double currBet)
  {
    if(!IsProgessiveEnabled)
      return;

    // A toaster is requested only when the bet crosses the threshold. With a minimum of 500, going
    // from 400 to 500 or from 600 to 450 shows one; going from 600 to 700 only refreshes the
    // colors.
    bool prevBetIsQualified = prevBet >= ProgressiveMinQualifyingBet;
    bool currBetIsQualified = currBet >= ProgressiveMinQualifyingBet;
    
    ModifyProgressiveUI(prevBetIsQualified != currBetIsQualified);
  }

  /// Modify a progressive UI.
  ///
  /// This will not check to see if the new bet means a toaster will show up.
  /// Use this to explicitly enable or disable the toaster.
  public void ModifyProgressiveUI(bool showToaster)
  {
    if(!IsProgessiveEnabled)
      return;

    User User = UserManager.Instance.User;
    // Qualification here is read from the user's stored BetAmount, not from the bets passed to the
    // other overload.
    bool betIsQualified = User.BetAmount >=
              ProgressiveMinQualifyingBet;

    if(betIsQualified)
    {
      SetProgressiveUIColored();
      
      if(!showToaster)
        return;
     
      ShowGreenProgressiveToaster();
      HideRedProgressiveToaster(true);
    }
    else
    {
      SetProgressiveUIRed();
      
      if(!showToaster)
        return;
      
      HideGreenProgressiveToaster(true);
      ShowRedProgressiveToaster(ProgressiveMinQualifyingBet);
    }
  }
  
  public void ShowProgressiveJackpotWin( Action onComplete )
  {
    // Pausing keeps UpdateProgressiveUI from overwriting the jackpot readouts while the win is
    // shown; ResetProgressiveJackpotWin lifts the pause.
    PauseJackpotUpdates();
    
    if( MachineProgressiveJackpotGUI != null )
    {
      MachineProgressiveJackpotGUI.ShowProgressiveJackpotWin(onComplete);
    }
    else if( onComplete != null )
    {
      // Without a jackpot GUI the callback runs at once, so callers always get it exactly once.
      onComplete();
    }
  }

  private Holoville.HOTween.Tweener JackpotTween;

  public void DrainJackpot( float time, Action onComplete )
  {
    if( JackpotTween != null ) 
    {
      JackpotTween.Kill();
      JackpotTween = null;
    }
     
    // Counts down from the last grand jackpot read by UpdateProgressiveUI to 0, linearly over the
    // given time, through the JackpotTweenValue setter named by string.
    jackpotTweenValue = m_lastJackpot;
    JackpotTween = HOTween.To( this, time, new TweenParms()
        .Prop( "JackpotTweenValue", new Holoville.HOTween.Plugins.Core.PlugDouble( 0 ) )
        .Ease( EaseType.Linear )
        .OnComplete( () => { if(onComplete != null) onComplete(); } ) );
  }
  
  double jackpotTweenValue;
  public double JackpotTweenValue
  {
    get
    {
      return jackpotTweenValue;
    }
    
    set
    {
      // Each tween step rewrites the grand jackpot text and the jackpot GUI with the current
      // value.
      jackpotTweenValue = value;
      
      if( GrandJackpot != null )
        GrandJackpot.text = string.Format( "{0:n0}", jackpotTweenValue );
      
      if( MachineProgressiveJackpotGUI != null )
        MachineProgressiveJackpotGUI.UpdateJackpot(jackpotTweenValue);
    }
  }

  public void ResetProgressiveJackpotWin( Action onComplete )
  {
    if( MachineProgressiveJackpotGUI != null )
    {
      // Updates resume only after the GUI's hide animation has finished, and then the callback
      // runs.
      MachineProgressiveJackpotGUI.HideProgressiveJackpotWin(()=>
        {
          UnPauseJackpotUpdates();
          if( onComplete != null )
            onComplete();
        } );
    }
    else
    {
      UnPauseJackpotUpdates();
      if( onComplete != null )
        onComplete();
    }
  }

  public void PauseJackpotUpdates()
  {
    m_progressiveJackpotsPaused = true;
  }
  
  public void UnPauseJackpotUpdates()
  {
    m_progressiveJackpotsPaused = false;
  }
  
  private bool m_progressiveJackpotsPaused = false;
  
  //Will NOT modify state of the toasters as they should be handled separately
  public void UpdateProgressiveUI(string machineName)
  {
    if( m_progressiveJackpotsPaused )
    {
      return;
    }

    // Stored so DrainJackpot can start its countdown from the value currently shown. Missing
    // jackpots read as the default 0.
    m_lastJackpot = UserManager.Instance.User.GetJackpot(machineName, "GrandJackpot", 0);

    User User = UserManager.Instance.User;

    if(MiniJackpot != null)
      MiniJackpot.text = string.Format("{0:n0}", User.GetJackpot(machineName, "MiniJackpot", 0));

    if(MajorJackpot != null)
      MajorJackpot.text = string.Format("{0:n0}", User.GetJackpot(machineName, "MajorJackpot", 0));
      
    if(GrandJackpot != null)
      GrandJackpot.text = string.Format("{0:n0}", m_lastJackpot);

    if(MachineProgressiveJackpotGUI != null)
    {
      MachineProgressiveJackpotGUI.UpdateJackpot( m_lastJackpot );
    }
  }
  
  double m_lastJackpot = 0;
  
  public void SetProgressiveUIRed()
  {
    if(!IsProgessiveEnabled)
      return;
    
    // Colors are captured before red overwrites them, so SetProgressiveUIColored can restore them
    // later.
    CheckJackpotColors();

    if(MiniJackpot != null)
      MiniJackpot.color = Color.red;

    if(MajorJackpot != null)
      MajorJackpot.color = Color.red;
  
    if(GrandJackpot != null)
      GrandJackpot.color = Color.red;
    
    if( MachineProgressiveJackpotGUI != null )
    {
      MachineProgressiveJackpotGUI.JackpotAmount.color = Color.red;
    }
  }

  public void SetProgressiveUIColored()
  {
    if(!IsProgessiveEnabled)
      return;
    
    CheckJackpotColors();

    if(MiniJackpot != null)
      MiniJackpot.color = MiniJackpotColor;

    if(MajorJackpot != null)
      MajorJackpot.color = MajorJackpotColor;
  
    if(GrandJackpot != null)
      GrandJackpot.color = GrandJackpotColor;
      
    if( MachineProgressiveJackpotGUI != null )
    {
      // The jackpot GUI turns plain green rather than a captured color.
      MachineProgressiveJackpotGUI.JackpotAmount.color = Color.green;
    }
  }
  
  public void CheckJackpotColors()
  {
    // Color.clear marks a color as not yet captured, so each text's own color is taken once. A
    // color deliberately set to clear in the inspector is also replaced this way.
    if(MiniJackpot != null && MiniJackpotColor == Color.clear)
      MiniJackpotColor = MiniJackpot.color;

    if(MajorJackpot != null && MajorJackpotColor == Color.clear)
      MajorJackpotColor = MajorJackpot.color;

    if(GrandJackpot != null && GrandJackpotColor == Color.clear)
      GrandJackpotColor = GrandJackpot.color;
  }
  
    /// Shows the toaster.
    public void ShowRedProgressiveToaster(double minBet)
    {
        //ADD BET OF X TO ENTER JACKPOTE
        
        if(RedProgressiveToaster == null)
            return;

        // Grows from 0.1 to full scale over 0.25 seconds. The bet text is written without a null
        // check on RedProgressiveToasterBetText.
        RedProgressiveToaster.SetActive(true);

        RedProgressiveToasterBetText.text = "Min Bet: " + string.Format("{0:n0}", minBet);

        RedProgressiveToaster.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

        HOTween.To(RedProgressiveToaster.transform, 0.25f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutQuad));
    }
  
  public void HideProgressiveToasters(bool animate = true)
  {
    HideGreenProgressiveToaster(animate);
    HideRedProgressiveToaster(animate);
  }
    
    /// Hides the toaster.
    public void HideRedProgressiveToaster(bool animate = true)
    {
        if(RedProgressiveToaster != null)
        {
            if(animate)
            {
                // Shrinks to 0.1 over 0.25 seconds and deactivates in the completion callback; the
                // immediate path reaches the same end state at once.
                HOTween.To(RedProgressiveToaster.transform, 0.25f, new TweenParms()
                    .Prop("localScale", new Vector3(0.1f, 0.1f, 0.1f))
                    .Ease(EaseType.EaseInQuad)
                    .OnComplete(HideRedProgressiveToasterComplete));
            }
            else
            {
                RedProgressiveToaster.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                RedProgressiveToaster.SetActive(false);
            }
        }
    }
    
    private void HideRedProgressiveToasterComplete()
    {
        if(RedProgressiveToaster != null)
            RedProgressiveToaster.SetActive(false);
    }


    public void ShowGreenProgressiveToaster()
    {
        if(GreenProgressiveToaster == null)
            return;

        GreenProgressiveToaster.SetActive(true);

        GreenProgressiveToaster.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);

        HOTween.To(GreenProgressiveToaster.transform, 0.25f, new TweenParms()
            .Prop("localScale", new Vector3(1, 1, 1))
            .Ease(EaseType.EaseOutQuad));
    }
    
    /// Hides the toaster.
    public void HideGreenProgressiveToaster(bool animate = true)
    {
        if(GreenProgressiveToaster != null)
        {
            if(animate)
            {
                HOTween.To(GreenProgressiveToaster.transform, 0.25f, new TweenParms()
                    .Prop("localScale", new Vector3(0.1f, 0.1f, 0.1f))
                    .Ease(EaseType.EaseInQuad)
                    .OnComplete(HideGreenProgressiveToasterComplete));
            }
            else
            {
                GreenProgressiveToaster.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
                GreenProgressiveToaster.SetActive(false);
            }
        }
    }
    
    private void HideGreenProgressiveToasterComplete()
    {
        if(GreenProgressiveToaster != null)
            GreenProgressiveToaster.SetActive(false);
    }

    public GameObject[] IdleLights;
    public GameObject[] SpinLights;

    public void ShowIdleLights(bool value)
    {
        // Idle and spin lights are switched opposite each other, so exactly one group is lit.
        foreach (GameObject idleLight in IdleLights)
        {
            idleLight.SetActive(value);
        }
        foreach (GameObject spinLight in SpinLights)
        {
            spinLight.SetActive(!value);
        }
    }

    void OnDestroy() {
		if (BetTooltipInstance != null) {
			// The tooltip is parented outside this object, so Unity would not destroy it along
			// with this component.
			Destroy(BetTooltipInstance.gameObject);
			BetTooltipInstance = null;
		}

		// Removing with a new delegate works because C# delegates with the same target and method
		// compare equal; without this the manager would keep calling into a destroyed component.
		ChallengeManager.Instance.OnChallengeProgress -= new Action<Challenge, double, double>(OnChallengeProgress);
		ChallengeManager.Instance.OnChallengeCompleted -= new Action<Challenge>(OnChallengeCompleted);
		ChallengeManager.Instance.OnChallengeRedeemed -= new Action<Challenge>(OnChallengeRedeemed);
	}

	#region Audio

	public AudioClip[] BetButtonSounds;
	public AudioClip[] BetButtonSoundsDown;

	public GameObject BottomUI;

  public MasteryToasterUI MasteryToaster;
  private Vector3 MasteryToasterPosition;
  private Tweener MasteryToasterTween;
	#endregion

  #region BasicBonusFeature
    [Header("BASIC BONUS FEATURES")]
    public GameObject BasicFeatureUILayer;
	#endregion

  public static float GetRollupSecondsForMultiplier(double multiplier, Engine.SlotConfig config)
  {    
    double creditRollupExponent = 0.0;
    
    
    // A positive exponent on the machine config wins; otherwise a positive exponent from the
    // managed game config is used; otherwise the result is 0 seconds. For example, multiplier 16
    // with exponent 0.5 gives 16^0.5 = 4 seconds.
    if(config != null && config.CreditRollupExponent > 0.0d)
      creditRollupExponent = config.CreditRollupExponent;
  
    if(Mathf.Approximately((float)creditRollupExponent, 0f) 
        && GameConfig.Instance.ManagedGameConfig.CreditRollupExponent > 0.0d)
      creditRollupExponent = GameConfig.Instance.ManagedGameConfig.CreditRollupExponent;
    
    
    return Mathf.Approximately( (float)creditRollupExponent, 0.0f ) ? 
              0.0f : Mathf.Pow( (float)multiplier, (float)creditRollupExponent );
  }
        

    public virtual VIPMemberDialog UIShowVIPMemberDialog(string source, bool showIntro = false)
    {
        // The dialog opens at a fixed screen position, with the source passed through to UILogic.
        return UI.ShowVIPMemberDialog(showIntro, new Vector3(-340, 220, 0), source);
    }

    public virtual void UpdateVIPUI(bool levelChanged = false) {

    }

    /// Update machine mastery UI.
    public virtual void UpdateMastery(MachineMasteryLevel masteryLevel)
    {
      if(MasteryWidget != null)
        MasteryWidget.UpdateState();
    }

    /// Show a machine mastery toaster.
    public virtual void ShowMasteryToaster(MachineMasteryLevel masteryLevel)
    {
      // Any toaster animation still running is completed first, so the new slide always starts
      // from a settled position.
      if(MasteryToasterTween != null)
        MasteryToasterTween.Complete();

      if(MasteryToaster != null)
      {
        MasteryToaster.UpdateUI( masteryLevel );

        // Slides the toaster down to the position captured in Init over 1 second, then refreshes
        // the mastery widget.
        MasteryToasterTween = HOTween.To(MasteryToaster.gameObject.transform, 1f, new TweenParms()
          .Prop("localPosition", MasteryToasterPosition)
          .Ease(EaseType.EaseOutCubic));
      }

      UpdateMastery( masteryLevel );
    }

    /// Hide the machine mastery toaster.
    public virtual void HideMasteryToaster(bool immediate = false)
    {
      if(MasteryToasterTween != null)
        MasteryToasterTween.Complete();

      if(MasteryToaster != null)
      {
        // The hidden position is 100 units above the shown one; immediate mode jumps there instead
        // of sliding.
        Vector3 pos = new Vector3(MasteryToasterPosition.x, MasteryToasterPosition.y+100, MasteryToasterPosition.z);

        if(immediate)
        {
          MasteryToaster.gameObject.transform.localPosition = pos;
        }
        else
        {
          MasteryToasterTween = HOTween.To(MasteryToaster.gameObject.transform, 1f, new TweenParms()
            .Prop("localPosition", pos)
            .Ease(EaseType.EaseOutCubic));
        }
      }
    }
    
  public bool HasSpecificMachineScale()
  {
    // Without an override these queries return neutral defaults: no specific scale, a zero
    // position, unit scale and no specific win animation.
    if(BottomUIOverride != null)
      return BottomUIOverride.HasSpecificMachineScale();

    return false;
  }

  public Vector3 GetSpecificMachinePosition( SimpleMachineRoot.ScaleOptions scales )
  {
    if(BottomUIOverride != null)
      return BottomUIOverride.GetSpecificMachinePosition(scales);

    return new Vector3(0.0f, 0.0f, 0.0f);
  }
  
  public Vector3 GetSpecificMachineScale( SimpleMachineRoot.ScaleOptions scales )
  {
    if(BottomUIOverride != null)
      return BottomUIOverride.GetSpecificMachineScale(scales);

	return new Vector3(1.0f, 1.0f, 1.0f);
  }

  public bool HasSpecificWinAnimation()
  {
    if(BottomUIOverride != null)
      return BottomUIOverride.HasSpecificWinAnimation();

    return false;
  }

  public void AddWinAnimationToQueue( SimpleMachineView view, MachineOperationQueue queue, float pauseTime )
  {
    // Without an override nothing is added to the queue.
    if( BottomUIOverride != null )
      BottomUIOverride.AddWinAnimationToQueue( view, queue, pauseTime );
  }
}
