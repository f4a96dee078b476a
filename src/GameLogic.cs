/*
 * Runs one slot-machine scene. Start finds the scene's UILogic and LoadTarget, shows MainSlot,
 * picks a starting bet and subscribes to UI events through TieIntoUI; OnDestroy saves,
 * unsubscribes and drops its references. Screen changes go from Transition, optionally through the
 * StartFlipTransition coroutine, to ShowTransitionDialog, which may wait for UITransitionConfirm.
 * CompleteTransition then swaps CurrentScreen and raises TransitionMidway and TransitionComplete.
 * Bets are stepped through the level's bet list by AdjustBet and pushed to the UI by the Bet
 * setter. Autospin state lives on the current screen's SlotsStateMachine rather than in this
 * class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Engine.Config;
using Holoville.HOTween;
using UnityEngine;

/// <summary>
/// Most members dereference UI, CurrentScreen, Background or CurrentSlotMachine directly, so they
/// are only usable after Start has run and before OnDestroy clears those references.
/// </summary>
public class GameLogic : MonoBehaviour
{
	public bool SameScreenBonusRound = false;
	/// <summary>
	/// Cleared by the first Update that finds a UI, which then pushes credits, win, bet and
	/// experience to the slot UI once.
	/// </summary>
	private bool initRequired = true;
	public AudioClipReferences AudioReferences;
	public GameObject InfoAndPaylinesPrefab;
	/// <summary>
	/// Searched by CurrentSlotMachine and LookupScreen, and every entry is hidden by the non-flip
	/// transitions before the target screen is shown.
	/// </summary>
	public ScreenBehavior[] Screens;
	/// <summary>
	/// Targets of Transition. ToggleVisibility ignores null entries, so a machine without a bonus,
	/// free-spin or progressive screen can leave that field unset.
	/// </summary>
	public ScreenBehavior MainSlot, FreeSpinSlot, Bonus, Progressive;
	public GameObject ReelPrefab;
	public InMachineProgressMeter ProgressMeter;
	public AudioClip EnterAudio;
	public BGManager Background;
	public tk2dSpriteCollectionData ArtSet;
	public UILogic UI;
	/// <summary>
	/// Only created in Start for high-roller loads when the UI supplies an achievements prefab;
	/// OnShowAchievements dereferences it.
	/// </summary>
	public AchievementDialog AchievementDialog { get; set; }
	public float LargeNotifPosition;
	public SlotConfig CurrentPrimarySlotConfig;
	public bool InMachineProgressionEnabled { get; set; }
	/// <summary>
	/// Stays 0 unless Start finds a progressive config for the machine, so for non-progressive
	/// machines IsQualifyingBet holds for any bet of zero or more.
	/// </summary>
	public double MinQualifyingBet = 0;
	public static bool IsMachineProgressive(string machineName)
	{
		return GameConfig.Instance.HasProgressiveConfigForMachine(machineName);
	}

	/// <summary>
	/// True only when the last bundle config has a high-roller entry whose Id equals the machine
	/// name; a null list gives false.
	/// </summary>
	public static bool IsHighRoller(string machineName)
	{
		List<HighRollerConfig> highRollerConfigs = UserManager.Instance.User.LastBundleConfig.HighRollerConfigs;
		if (highRollerConfigs == null)
		{
			return false;
		}
		else
		{
			var isHighRoller = highRollerConfigs.FirstOrDefault(c => c.Id == machineName);
			return !(isHighRoller == null);
		}
	}
	
	/// <summary>
	/// For example, with MinQualifyingBet 500 a bet of 250 gives false and a bet of 500 gives true.
	/// </summary>
	public bool IsQualifyingBet
	{
		get
		{
			return Bet >= MinQualifyingBet;
		}
	}
	
	public ScreenBehavior CurrentScreen { get; set; }

	/// <summary>
	/// Reads CurrentScreen without a check, so it throws if called before Start or after OnDestroy.
	/// </summary>
	public ScreenStateMachine CurrentScreenStateMachine
	{
		get
		{
			return CurrentScreen.GetStateMachine();
		}
	}

	/// <summary>
	/// Returns the Machine of the first SlotMachineView in Screens order, not necessarily the
	/// current screen's machine; null when Screens has no SlotMachineView.
	/// </summary>
	public ISlotMachine CurrentSlotMachine
	{
		get
		{
			foreach (var s in Screens)
			{
				if (s is SlotMachineView) return (s as SlotMachineView).Machine;
			}
			return null;
		}
	}

	public bool SecondaryUIEnabled { get; set; }

	/// <summary>
	/// Tracks whether ActivateUI or DeactivateUI ran last. Update and the tournament handler only
	/// re-show the tournament and cross-promo windows while it is true.
	/// </summary>
	private bool UIActive;
	/// <summary>
	/// Set to false by the achievement rules button so that UIHelpClosed reopens the achievement
	/// dialog instead of the game, then reset to true there.
	/// </summary>
	private bool helpReturnsToGame = true;
	
	/// <summary>
	/// Set by EnableForceAutospin and consumed by the next UISpin_Down. That one press therefore
	/// does not switch autospin off.
	/// </summary>
	private bool ForceAutoSpinning = false;

	private MainMachineEventBonusMachine MachineEventBonus;
	/// <summary>
	/// Snapshot objects created by StartFlipTransition and destroyed by EndFlipTransition;
	/// EndFlipTransition needs both to exist.
	/// </summary>
	private GameObject flipOrig, flipNext;

	/// <summary>
	/// Stored by ShowTransitionDialog and run by UITransitionConfirm once the player approves the
	/// transition dialog.
	/// </summary>
	private Action TransitionApproveAction;

	private void Start()
	{
		//Gets access to LoadTarget object to find machine name
		LoadTarget loadTarget = (LoadTarget)FindObjectOfType(typeof(LoadTarget));

		StatsManager.Instance.QuickEvent("Machine_Started");

		// The UI is found before anything else because nearly every later step, including
		// AdjustBet's bet-button update, goes through it.
		UI = (UILogic)FindObjectOfType(typeof(UILogic));
		tk2dUIManager.Instance.UICamera = UI.Camera;
		UI.Camera.gameObject.SetActive(true);

		// CurrentScreen is set before anything reads it, such as the Bet setter, Autospinning and
		// the transition code.
		CurrentScreen = MainSlot;
		ToggleVisibility(MainSlot, true);
		ToggleVisibility(Bonus, false);
		ToggleVisibility(Progressive, false);
		ToggleVisibility(FreeSpinSlot, false);

		PersistedLogicManager.Instance.SetMachineFilter(loadTarget.MachineName);

		if (loadTarget.IsHighRoller)
		{
            if(UI.AchievementsDialog != null)
            {
                AchievementDialog = Instantiate(UI.AchievementsDialog) as AchievementDialog;
                AchievementDialog.Build(UserManager.Instance.User, GameConfig.Instance);

                // Reactivates the UI before raising OnGotoLobby; with no subscriber the click does
                // nothing.
                AchievementDialog.LobbyButton.OnClick += () =>
                {
                    if (OnGotoLobby != null)
                    {
                        UI.ActivateUI();
                        OnGotoLobby(this, new EventArgs());
                    }
                };

                // Hides the achievement dialog and shows help; because helpReturnsToGame is false,
                // closing help brings the achievement dialog back.
                AchievementDialog.RulesButton.OnClick += () =>
                {
                    helpReturnsToGame = false;
                    ShowHelpDialog(IndividualMachineInfoDialog.ACHIEVEMENT_BUTTON);
                    AchievementDialog.gameObject.SetActive(false);
                };

                AchievementDialog.PlayButton.OnClick += PlayButton_OnClick;

                AchievementDialog.OnInfoClick += AchievementInfo_OnClick;
                AchievementDialog.OnLockedClick += AchievementInfo_OnLockedClick;
            }
		}

		bool isProgressive = IsMachineProgressive(loadTarget.MachineName);

		// Direction 0 snaps the default bet to the highest allowed bet not above it. With bets
		// 100, 200 and 500 and a default of 300, the scan stops at 500 and picks index 1, giving
		// 200.
		UserManager.Instance.User.BetAmount = AdjustBet(0, UserManager.Instance.GetDefaultBet(CurrentSlotMachine.Config));
		if (isProgressive)
		{
			MinQualifyingBet = GameConfig.Instance.GetProgressiveConfigForMachine(loadTarget.MachineName).MinBet;
		}

		// High-roller machines get the high-roller UI. Progressive and ordinary machines both turn
		// it off, and only ordinary machines in a full lobby also get the machine-level UI for the
		// load's rarity.
		if (loadTarget.IsHighRoller)
		{
			UI.CurrentSlotMachineUI.SetHighRollerUIState(true);
		}
		else if (isProgressive)
		{
			UI.CurrentSlotMachineUI.SetHighRollerUIState(false);
		}
		else
		{
			UI.CurrentSlotMachineUI.SetHighRollerUIState(false);
			if (UserManager.Instance.User.LastBundleConfig.IsFullLobby())
			{
				UI.CurrentSlotMachineUI.EnableMachineLevelUI(loadTarget.Rarity);
			}
		}

		// Registers this instance with the global state machine and finishes a pending GameState
		// transition, if one is current.
		GameStateMachine.Instance.Game = this;
		GameState state = GameStateMachine.Instance.CurrentState as GameState;
		if (state != null)
		{
			state.TransitionComplete();
		}

		UI.UIAdjustmentsAllowed = true;
		SecondaryUIEnabled = true;
		// Input stays blocked until PlayButton_OnClick or UIHelpClosed sets the modal mode to Off.
		UI.Modal = ModalMode.Blocked;

		TieIntoUI();

		UI.SetLargeNotifLocation(LargeNotifPosition);

		// Queries the bets for ten levels above the player's current level. The bet buttons are
		// enabled unless that list has exactly one entry.
		List<Bet> possibleBets = ConfigManager.Instance.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum + 10, CurrentSlotMachine.Config.Name);
		UI.CurrentSlotMachineUI.SetBetButtonStates(possibleBets.Count != 1);

		// The entry sound plays on about half of machine loads.
		if (UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f)
		{
			SlotsAudioManager.Instance.Play(EnterAudio);
		}

		if (ProgressMeter != null && ProgressMeter.gameObject != null)
		{
			// The in-machine meter is shown only when some payout's reward type contains
			// "BonusFragment"; without a meter object, progression stays disabled.
			InMachineProgressionEnabled = CurrentSlotMachine.Config.Payouts.Exists(p => p.RewardType.Contains("BonusFragment"));
			ProgressMeter.gameObject.SetActive(InMachineProgressionEnabled);
		}
		else
		{
			InMachineProgressionEnabled = false;
		}

		if(InMachineProgressionEnabled && ProgressMeter != null)
			ProgressMeter.Initialize(loadTarget.MachineName);

        if (UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null)
        {
            // The window is activated before StartTournament and only afterwards set to whether
            // the tournament UI may be shown.
            UI.TournamentWindow.gameObject.SetActive(true);
            UI.TournamentWindow.StartTournament(loadTarget.MachineName);
            UI.TournamentWindow.gameObject.SetActive(UILogic.CanShowTournamentUI(loadTarget.MachineName));
            ShiftSlotMachine("tournament", false);   
        }

        if (UI.CrossPromoWindow != null && UI.CrossPromoWindow.gameObject != null)
        {
            UI.CrossPromoWindow.gameObject.SetActive(UILogic.CanShowCrossPromoUI(loadTarget.MachineName));
        }

		UIActive = true;

		StatsManager.Instance.QuickEvent("Machine_StartComplete");

		// fix faulty bonus state
		UserManager.Instance.ResetBonuses(CurrentSlotMachine.Config);

		// Save user data
		UserManager.Instance.Save();

		// Runs last, after the bonus reset and save.
		MainSlot.ChangeSnapshot();
	}
	
	private void AchievementInfo_OnClick(Achievement achievement)
	{
		ShowAchievementInfoDialog(achievement);
	}
	
	private void AchievementInfo_OnLockedClick()
	{
		AchievementDialog.ShowLockedDialog("Complete the current open trials to unlock more and gain rewards!");
	}
	
	/// <summary>
	/// Returns from the achievement dialog to play: shows the current screen, reactivates the UI
	/// and lifts the modal block set in Start.
	/// </summary>
	private void PlayButton_OnClick()
	{
		AchievementDialog.gameObject.SetActive(false);
		CurrentScreen.gameObject.SetActive(true);
		ActivateUI();
		UI.Modal = ModalMode.Off;
	}

	public void ShowAchievementInfoDialog
		(
			Achievement achievement, 
			System.Action callback = null
		)
	{
		AchievementInfoDialog dialog = UI.DialogManager.CreateDialog<AchievementInfoDialog>
			(
				"AchievementInfo", 
				"DialogPrefabs/"
			);
		dialog.Build(achievement, UserManager.Instance.User);
		// A null callback can be added to the event without error, so callers may omit it.
		dialog.OnClose += callback;
		UI.DialogManager.Queue(dialog);
	}

	/// <summary>
	/// Every subscription here is mirrored in UntieFromUI, which OnDestroy calls; an event added to
	/// one list needs adding to the other.
	/// </summary>
	void TieIntoUI()
	{
		UI.OnUIMenuClicked += UI_UIMenuClicked;
		UI.OnLevelUpDialogClosed += UI_OnLevelUpDialogClosed;
		UI.OnUISpin += UISpin;
		UI.OnUISpin_Down += UISpin_Down;
		UI.OnUISpin_Up += UISpin_Up;
		UI.OnSetAutoSpin += EnableForceAutospin;
		UI.OnUnsetAutoSpin += DisableForceAutospin;
		UI.OnStopAutoSpin += StopAutospin;
		UI.OnUIAddBet += UIAddBet;
		UI.OnUISubBet += UISubBet;
		UI.OnUIMaxBet += UIMaxBet;
		UI.OnUITransitionConfirm += UITransitionConfirm;
		UI.OnGotoLobby += UI_OnGotoLobby;
		UI.OnJumpToMachine += UI_OnJumpToMachine;
		UI.OnShakeScreen += UI_OnShakeScreen;
		UI.OnDisplayingHelp += UI_OnDisplayingHelp;
		UI.OnMusicPlayed += UI_OnMusicPlayed;
		UI.OnSoundSettingsChanged += UI_OnSoundSettingsChanged;
		UI.OnTournamentSettingsChanged += UI_OnTournamentSettingsChanged;
		
		// Tie achievements button to event
		if (UI.CurrentSlotMachineUI.AchievementButton != null)
		{
			UI.CurrentSlotMachineUI.AchievementButton.OnClick += OnShowAchievements;
		}
		
		//Enable Help trigger
		EnableHelpTrigger(true);

		// Each slot view gets the diamonds widget as its doober target before its effects are
		// built.
		foreach (var s in Screens)
		{
			if (s is SlotMachineView)
			{
				(s as SlotMachineView).DooberTarget = UI.CurrentSlotMachineUI.LevelUI.Diamonds;
				(s as SlotMachineView).BuildEffects();
			}
		}

		UI.RateAppFlow.ShouldFireOnLobbyLoad = true;
	}
	
	/// <summary>
	/// Returns quietly if the achievement UI, its HelpTrigger child or that child's tk2dUIItem is
	/// missing. Passing true subscribes the click handler and false removes it.
	/// </summary>
	private void EnableHelpTrigger(bool enabled)
	{
		if(UI.CurrentSlotMachineUI.AchievementUI == null)
		{
			return;
		}
		
		Transform helpTrigger = UI.CurrentSlotMachineUI.AchievementUI.transform.FindChild("HelpTrigger");
		if (helpTrigger == null)
		{
			return;
		}
		
		tk2dUIItem buttonForHelpTrigger = helpTrigger.gameObject.GetComponent<tk2dUIItem>();
		if (buttonForHelpTrigger == null)
		{
			return;
		}
		
		if(enabled)
		{
			buttonForHelpTrigger.OnClick += UI_OnHelpTrigger;
		}
		else
		{
			buttonForHelpTrigger.OnClick -= UI_OnHelpTrigger;
		}
	}
	
	private void UI_OnHelpTrigger()
	{
		ShowHelpDialog(IndividualMachineInfoDialog.INFO_BUTTON);
		UI_OnDisplayingHelp();
	}

	void UntieFromUI()
	{
		UI.OnUIMenuClicked -= UI_UIMenuClicked;
		UI.OnLevelUpDialogClosed -= UI_OnLevelUpDialogClosed;
		UI.OnUISpin -= UISpin;
		UI.OnUISpin_Down -= UISpin_Down;
		UI.OnUISpin_Up -= UISpin_Up;
		UI.OnSetAutoSpin -= EnableForceAutospin;
		UI.OnUnsetAutoSpin -= DisableForceAutospin;
		UI.OnStopAutoSpin -= StopAutospin;
		UI.OnUIAddBet -= UIAddBet;
		UI.OnUISubBet -= UISubBet;
		UI.OnUIMaxBet -= UIMaxBet;
		UI.OnUITransitionConfirm -= UITransitionConfirm;
		UI.OnGotoLobby -= UI_OnGotoLobby;
		UI.OnJumpToMachine -= UI_OnJumpToMachine;
		UI.OnShakeScreen -= UI_OnShakeScreen;
		UI.OnDisplayingHelp -= UI_OnDisplayingHelp;
		UI.OnMusicPlayed -= UI_OnMusicPlayed;
		UI.OnSoundSettingsChanged -= UI_OnSoundSettingsChanged;
		UI.OnTournamentSettingsChanged -= UI_OnTournamentSettingsChanged;
		
		// Untie achievements button from event
		if (UI.CurrentSlotMachineUI.AchievementButton != null)
		{
			UI.CurrentSlotMachineUI.AchievementButton.OnClick -= OnShowAchievements;
		}
		
		//Disable Help trigger
		EnableHelpTrigger(false);
	}

	void UI_OnSoundSettingsChanged()
	{
		Background.SendMessage("UpdateSounds", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Works only while the UI is active. When the machine has a tournament config and the
	/// TournamentsV2 experiment is 1, the user's TournamentsDisabled flag closes or opens the
	/// window.
	/// </summary>
	void UI_OnTournamentSettingsChanged()
	{
		if (UIActive && UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null)
		{
			UI.TournamentWindow.gameObject.SetActive(UILogic.CanShowTournamentUI(CurrentSlotMachine.Config.Name));

			if (GameConfig.Instance.HasTournamentConfigForMachine(CurrentSlotMachine.Config.Name) && UserManager.Instance.GetExperiment("TournamentsV2") == 1)
			{
				if (UserManager.Instance.User.TournamentsDisabled)
					UI.TournamentWindow.CloseWindow(true);
				else
					UI.TournamentWindow.OpenWindow(true);
			}
		}
		
		if (UIActive && UI.CrossPromoWindow != null && UI.CrossPromoWindow.gameObject != null)
		{
			UI.CrossPromoWindow.gameObject.SetActive(UILogic.CanShowCrossPromoUI(CurrentSlotMachine.Config.Name));
		}
	}

	void UI_OnJumpToMachine(string machineName, string loadType, bool isHighRoller)
	{
		StatsManager.Instance.LogEvent
			(
				"Machine_DirectJump", 
				new Dictionary<string, object>()
				{
					{"MachineName", machineName}
				}
			);
		
		if (OnDirectSlotJump != null)
			OnDirectSlotJump(this, new EventArgs());

		// The camera is turned off before the load so this scene's UI is not drawn during the
		// jump.
		UI.Camera.gameObject.SetActive(false);
		JumpToMachine(machineName, loadType, isHighRoller);
	}

	/// <summary>
	/// Carries the machine name, load type and high-roller flag on a new LoadTarget, which Start
	/// reads in the loaded slot scene.
	/// </summary>
	public static void JumpToMachine(string machineName, string loadType, bool isHighRoller)
	{
		// Make sure there is a LoadTarget object with SlotConfig info
		GameObject gameObject = new GameObject("LoadTarget");
		LoadTarget loadTarget = gameObject.AddComponent<LoadTarget>();
		loadTarget.MachineName = machineName;
		loadTarget.LoadType = loadType;
		loadTarget.IsHighRoller = isHighRoller;

		Util.LoadSlotLevel(machineName);
	}

	void UI_OnGotoLobby(object sender, EventArgs e)
	{
		StatsManager.Instance.GameLocation = "lobby";

		if (OnGotoLobby != null)
			OnGotoLobby(sender, e);
	}

	void UI_UIMenuClicked()
	{
		CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
		// Any menu click stops autospin, even when SecondaryUIEnabled keeps the menu itself from
		// opening.
		Autospinning = false;

		if (SecondaryUIEnabled)
			UI.OpenMenu("slotmachine");
	}

	void UI_OnUIQuestsClicked()
	{
		CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
		Autospinning = false;
	}

	void UI_OnLevelUpDialogClosed()
	{
		// Assigning Bet to itself reruns the setter, which recomputes the Exp symbol value for the
		// new level; AdjustBet is called only to refresh the bet buttons, and its result is
		// discarded.
		Bet = Bet;
		AdjustBet(0, Bet);
		CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
	}

	/// <summary>
	/// Lets the slot view continue at once when no dialog is blocking; otherwise autospin is
	/// stopped and the view continues when the UI reports that the block has ended.
	/// </summary>
	public void WaitForBlockingDialog()
	{
		if (!UI.HasDialogBlock())
		{
			CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
		}
		else
		{
			Autospinning = false;
			UI.OnDialogBlockComplete += UI_OnDialogBlockComplete;
		}
	}

	void UI_OnDialogBlockComplete()
	{
		if (CurrentScreen != null && CurrentScreen.GetComponent<SlotMachineView>() != null)
		{
			CurrentScreen.GetComponent<SlotMachineView>().RaiseAnimationComplete();
		}
	}

	/// <summary>
	/// Marks help as viewed for the machine, then either returns to play or, when help was opened
	/// from the achievement rules, shows the achievement dialog and restores the default.
	/// </summary>
	public void UIHelpClosed()
	{
		StatsManager.Instance.QuickEvent("Machine_HelpClosed");
		
		if(CurrentSlotMachine != null && CurrentSlotMachine.Config != null && CurrentSlotMachine.Config.Name != null)
		{
			UserManager.Instance.User.SetViewedHelpForMachine(CurrentSlotMachine.Config.Name);
		}

		if (helpReturnsToGame)
		{
			if (CurrentScreen != null && CurrentScreen.gameObject != null)
			{
				CurrentScreen.gameObject.SetActive(true);
			}
			
			ActivateUI();
			
			UI.Modal = ModalMode.Off;
		}
		else
		{
			if (AchievementDialog != null && AchievementDialog.gameObject != null)
			{
				AchievementDialog.gameObject.SetActive(true);
			}
			
			helpReturnsToGame = true;
		}
	}

	void UI_OnDisplayingHelp()
	{
		CurrentScreen.gameObject.SetActive(false);
		Background.gameObject.SetActive(true);

		DeactivateUI();
	}
	
	/// <summary>
	/// Stops the slot animations and hides the machine before rebuilding the achievement dialog
	/// with the current user data and showing it.
	/// </summary>
	void OnShowAchievements()
	{
		CurrentScreen.GetComponent<SlotMachineView>().StopAnimations();
		CurrentScreen.gameObject.SetActive(false);
		Background.gameObject.SetActive(true);
		DeactivateUI();
		
		AchievementDialog.Build(UserManager.Instance.User, GameConfig.Instance);
		AchievementDialog.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Hides the slot UI together with the progress meter and tournament window; ActivateUI
	/// reverses this, but re-shows windows only when the UI logic allows them.
	/// </summary>
	public void DeactivateUI()
	{
		UI.DeactivateUI();

		UIActive = false;

		if (InMachineProgressionEnabled)
		{
			ProgressMeter.gameObject.SetActive(false);
		}

		if (UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null)
		{
			UI.TournamentWindow.gameObject.SetActive(false);
		}
	}

	public void ActivateUI()
	{
		UI.ActivateUI();

		if (InMachineProgressionEnabled)
		{
			ProgressMeter.gameObject.SetActive(true);
		}

		UIActive = true;

		if (UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null && UILogic.CanShowTournamentUI(CurrentSlotMachine.Config.Name))
		{
			UI.TournamentWindow.gameObject.SetActive(true);
		}
		
		if (UI.CrossPromoWindow != null && UI.CrossPromoWindow.gameObject != null && UILogic.CanShowCrossPromoUI(CurrentSlotMachine.Config.Name))
		{
			UI.CrossPromoWindow.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Teardown order: stop listening for dialog blocks, cancel win and level effects, save,
	/// unsubscribe, restore the sleep timeout, flush the symbol pool, kill tweens, clean up the
	/// loader and drop references.
	/// </summary>
	void OnDestroy()
	{
		// If UI is null, none of the teardown steps below run, including the final save.
		if (UI == null)
		{
			// This case arises like this in the editor. bootstrapper is run on top of this slot machine directly,
			// then stopped immediately. Either as part of stopping bootstrapper or stopping the slot machine
			// a notif exception is thrown and that disposes of much of the slot machine in progress. Or in the
			// case of the editor actually stops the machine from doing anything so that its completely unusable.
			// Therefore we have to keep this check here
			return;
		}
		
		// Disconnect from UI
		UI.OnDialogBlockComplete -= UI_OnDialogBlockComplete;

		UI.CancelBigWin();
		UI.ClearLevelAnimation();
		
		// Final save
		UserManager.Instance.Save();

		UntieFromUI();

		// Let the screen sleep according to the system setting again
		Screen.sleepTimeout = SleepTimeout.SystemSetting;

		SymbolViewPool.Instance.FlushAvailable();

		// Kills every running HOTween tween, not only this machine's, before destroying the
		// remaining tween components.
		HOTween.Kill();
		HOTweenComponent[] comps = GameObject.FindObjectsOfType<HOTweenComponent>() as HOTweenComponent[];
		foreach (HOTweenComponent c in comps)
		{
			Destroy(c);
		}

		if (SlotLoader.LatestLoader != null)
		{
			SlotLoader.LatestLoader.Cleanup();
			SlotLoader.LatestLoader = null;
			SlotLoader.LatestMachine = null;
		}
		
		// Dropping these references makes the UI null checks in Update and OnDestroy return early
		// afterwards.
		Screens = null;
		MainSlot = null;
		FreeSpinSlot = null;
		Bonus = null;
		Progressive = null;
		ReelPrefab = null;
		ProgressMeter = null;
		EnterAudio = null;
		Background = null;
		ArtSet = null;
		UI = null;
		AchievementDialog = null;
		CurrentScreen = null;
	}

	void Update()
	{
		// The UI becomes null if a notif exception causes destroy to be called from within Start
		// This occurs in the editor which stops Bootstrapper, but within bootstrapper
		// time being negated by Bootstrapper also causes this, or rather Start is called after
		// this controller is destroyed by Bootstrapper
		if (UI == null || UI.CurrentSlotMachineUI == null)
		{
			return;
		}

		if (initRequired)
		{
			UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, true, false);
			UI.CurrentSlotMachineUI.UpdateWin(0, false, true);
			Bet = UserManager.Instance.User.BetAmount;
			UI.CurrentSlotMachineUI.UpdateExp(UserManager.Instance.User.Exp, true);
			initRequired = false;
		}

		// Runs every frame, so a tournament or cross-promo window that was hidden while the UI was
		// active is switched back on as soon as it may be shown.
		if (UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null && CurrentSlotMachine != null
			&& CurrentSlotMachine.Config != null && UIActive && !UI.TournamentWindow.gameObject.activeSelf 
			&& UILogic.CanShowTournamentUI(CurrentSlotMachine.Config.Name))
		{
			UI.TournamentWindow.gameObject.SetActive(true);
		}
		
		if (UI.CrossPromoWindow != null && UI.CrossPromoWindow.gameObject != null && CurrentSlotMachine != null
			&& CurrentSlotMachine.Config != null && UIActive && !UI.CrossPromoWindow.gameObject.activeSelf 
			&& UILogic.CanShowCrossPromoUI(CurrentSlotMachine.Config.Name))
		{
			UI.CrossPromoWindow.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Shows the reminder when the bet is not the top bet for the level and is below 5% of credits.
	/// With 100000 credits the limit is 5000, so a non-top bet of 2000 triggers it. The bet list
	/// must not be empty.
	/// </summary>
	public void LoadingBetReminder()
	{
		List<Bet> possibleBets = ConfigManager.Instance.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum, CurrentSlotMachine.Config.Name);

		if (Bet != possibleBets[possibleBets.Count - 1].BetAmount && Bet < UserManager.Instance.User.Credits * 0.05)
		{
			UI.CurrentSlotMachineUI.ShowBetReminder(false, Bet);
		}
	}

	/// <summary>
	/// A 1x1 texture in the overlay colour, set and cleared by SolidColorTransition and drawn by
	/// OnGUI.
	/// </summary>
	private Texture2D Fade;

	float FadeAlpha = 1;

	/// <summary>
	/// Stretches the overlay 5 pixels past each screen edge so that no border shows, tinted by
	/// FadeAlpha.
	/// </summary>
	void OnGUI()
	{
		if (Fade != null && FadeAlpha > 0)
		{
			GUI.color = new Color(1, 1, 1, FadeAlpha);
			GUI.DrawTexture(new Rect(-5, -5, Screen.width + 10, Screen.height + 10), Fade);
		}
	}

	public event EventHandler TransitionComplete;
	public void RaiseTransitionComplete()
	{
		if (CurrentScreen is SlotMachineView)
		{
			// Counts the paylines of the screen just entered for the notification text.
			UI.UpdateNotif("Playing " + (CurrentScreen as SlotMachineView).Config.Paylines.Count +  " lines - Good Luck!");
		}

		if (TransitionComplete != null)
			TransitionComplete(this, new EventArgs());
	}

	public event EventHandler TransitionMidway;
	public void RaiseTransitionMidway()
	{
		if (TransitionMidway != null)
			TransitionMidway(this, new EventArgs());
	}

	/// <summary>
	/// After the frame ends, the current screen is snapshotted, then the next screen (with any
	/// secondary screen) is shown just long enough to snapshot it and hidden again. The original
	/// snapshot shrinks to half size over 0.5 s and then hands off to ShowTransitionDialog.
	/// </summary>
	public IEnumerator StartFlipTransition(TransitionTarget target, ScreenBehavior nextScreen, TransitionType type, TransitionDialog dialog, ScreenBehavior secondaryScreen = null)
	{
		yield return new WaitForEndOfFrame();

		nextScreen.GetComponent<SlotMachineView>().DragModeEnabled = false;
		CurrentScreen.GetComponent<SlotMachineView>().DragModeEnabled = false;

		flipOrig = CurrentScreen.GetComponent<SlotMachineView>().TakeSnapshot(UI.FlipCamera);
		UI.FreeSpinSummaryDialog.SetActive(false);

		ToggleVisibility(CurrentScreen, false);
		if (secondaryScreen != null)
		{
			ToggleVisibility(secondaryScreen, true);
		}
		ToggleVisibility(nextScreen, true);
		flipNext = nextScreen.GetComponent<SlotMachineView>().TakeSnapshot(UI.FlipCamera);
		ToggleVisibility(nextScreen, false);
		ToggleVisibility(CurrentScreen, false);
		if (secondaryScreen != null)
		{
			ToggleVisibility(secondaryScreen, false);
		}

		// Starts the next snapshot edge-on at -90 degrees so that EndFlipTransition's relative +90
		// degree turn brings it face-on.
		flipNext.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
		flipNext.transform.localScale = new Vector3(0.5f, 0.5f, 1);

		flipOrig.SetActive(true);

		HOTween.To(flipOrig.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(0.5f, 0.5f, 1.0f))
			.OnComplete(() =>
						{
							ShowTransitionDialog(target, nextScreen, type, dialog, secondaryScreen);
						})
				);

		yield return null;
	}

	/// <summary>
	/// Plays in sequence: the old snapshot turns 90 degrees in 0.5 s; it is destroyed and the new
	/// one shown; the new one turns to face front in 0.5 s; the large notification clears; the new
	/// one grows back to full size in 0.5 s. The real screen then replaces it, becomes current and
	/// gets drag mode back.
	/// </summary>
	public void EndFlipTransition(ScreenBehavior screen, ScreenBehavior secondaryScreen = null)
	{
		Sequence endFlip = new Sequence();
		endFlip.Append(HOTween.To(flipOrig.transform, 0.5f,
			new TweenParms().Prop("rotation", Quaternion.Euler(new Vector3(0, 90, 0)), true).Ease(EaseType.Linear)));
		endFlip.AppendCallback(() =>
						{
							Destroy(flipOrig);
							flipNext.SetActive(true);
						});
		endFlip.Append(HOTween.To(flipNext.transform, 0.5f,
								  new TweenParms().Prop("rotation", Quaternion.Euler(new Vector3(0, 90, 0)), true).Ease(EaseType.Linear)));
		endFlip.AppendCallback(() => UI.UpdateLargeNotif(null));
		endFlip.Append(HOTween.To(flipNext.transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(1.0f, 1.0f, 1.0f))));

		endFlip.AppendCallback(() =>
						{
							Destroy(flipNext);
							if (secondaryScreen != null)
							{
								ToggleVisibility(secondaryScreen, true);
							}
							ToggleVisibility(screen, true);
							CurrentScreen = screen;
							CurrentScreen.GetComponent<SlotMachineView>().DragModeEnabled = true;
							RaiseTransitionComplete();
						});
		
		endFlip.Play();
	}

	/// <summary>
	/// Returns the first screen whose state machine is the given one, or null if none matches.
	/// </summary>
	public ScreenBehavior LookupScreen(ScreenStateMachine screenSM)
	{
		foreach (var s in Screens)
		{
			if (s.GetStateMachine() == screenSM)
			{
				return s;
			}
		}

		return null;
	}

	/// <summary>
	/// The bonus entrance effect fires before the event bonus is created; if creation returns null,
	/// no dialog is shown.
	/// </summary>
	public void TransitionMachineEvent()
	{
		TriggerEffect(TriggerPoint.StartBonusEntrance);
		MachineEventBonus = MachineEventManager.Instance.CreateMachineEventBonusGame
			(
				CurrentSlotMachine.Config.Name, 
				() =>
				{
					// The one-shot handlers are added after Transition starts. FadeBlack runs as a
					// coroutine that yields during its fade-in, so midway and complete fire later
					// and still reach them.
					Transition(TransitionTarget.MainSlot, TransitionType.FadeBlack, null);

					TransitionMidway += BackToMainTransitionMidway;
					TransitionComplete += BackToMainTransitionComplete;
				}
			);

		if (MachineEventBonus != null)
		{
			ShowTransitionDialog(TransitionTarget.MachineEvent, MachineEventBonus, TransitionType.Slide, null);
		}
	}

	/// <summary>
	/// Unsubscribes itself first so later transitions do not hide the event bonus again.
	/// </summary>
	void BackToMainTransitionMidway(object sender, EventArgs e)
	{
		TransitionMidway -= BackToMainTransitionMidway;
		MachineEventBonus.gameObject.SetActive(false);
		ActivateUI();
	}
	

	void BackToMainTransitionComplete(object sender, EventArgs e)
	{
		TransitionComplete -= BackToMainTransitionComplete;
		// Puts the main screen back into its idle state and lets its view continue from where it
		// waited for the event bonus.
		CurrentScreenStateMachine.TransitionTo(new IdleGameState());
		(CurrentScreenStateMachine as SlotsStateMachine).View.RaiseWaitComplete();
		Destroy(MachineEventBonus);
	}
	

	/// <summary>
	/// Any camera tweens are killed first. Bonus, Progressive and FreeSpinSlot targets fire their
	/// entrance effect; every other target returns to MainSlot, firing the exit effect that matches
	/// the screen being left.
	/// </summary>
	public void Transition(TransitionTarget target, TransitionType type, TransitionDialog dialog, ScreenBehavior secondaryScreen = null)
	{
		HOTween.Kill(UI.Camera.transform);

		ScreenBehavior nextScreen;
		switch (target)
		{
			case TransitionTarget.Bonus:
				TriggerEffect(TriggerPoint.StartBonusEntrance);
				nextScreen = Bonus;
				break;
			case TransitionTarget.Progressive:
				TriggerEffect(TriggerPoint.StartProgressiveEntrance);
				nextScreen = Progressive;
				break;
			case TransitionTarget.FreeSpinSlot:
				TriggerEffect(TriggerPoint.StartFreeSpinEntrance);
				nextScreen = FreeSpinSlot;
				break;
			default:
				if (CurrentScreen == FreeSpinSlot)
				{
					TriggerEffect(TriggerPoint.StartFreeSpinExit);
				}
				else if (CurrentScreen == Bonus)
				{
					TriggerEffect(TriggerPoint.StartBonusExit);
				}
				else if (CurrentScreen == Progressive)
				{
					TriggerEffect(TriggerPoint.StartProgressiveExit);
				}
				nextScreen = MainSlot;
				break;
		}

		if (type == TransitionType.Flip)
		{
			StartCoroutine(StartFlipTransition(target, nextScreen, type, dialog, secondaryScreen));
		}
		else
		{
			ShowTransitionDialog(target, nextScreen, type, dialog, secondaryScreen);
		}
	}

	/// <summary>
	/// With no dialog the transition completes at once. Touch-to-begin dialogs show the UI
	/// transition dialog and wait for UITransitionConfirm, while pick-reward dialogs call it from
	/// their own OnComplete. For any other dialog type nothing is stored or completed.
	/// </summary>
	public void ShowTransitionDialog(TransitionTarget target, ScreenBehavior screen, TransitionType type, TransitionDialog dialog, ScreenBehavior secondaryScreen = null)
	{
		if (dialog != null)
		{
			if (dialog is TouchToBeginTransitionDialog)
			{
				switch (target)
				{
					case TransitionTarget.Bonus:
					case TransitionTarget.MachineEvent:
						Background.SendMessage("ShowBonusTransition", dialog, SendMessageOptions.DontRequireReceiver);
						break;
					case TransitionTarget.Progressive:
						Background.SendMessage("ShowProgressiveTransition", dialog, SendMessageOptions.DontRequireReceiver);
						break;
					case TransitionTarget.FreeSpinSlot:
						Background.SendMessage("ShowFreeSpinTransition", dialog, SendMessageOptions.DontRequireReceiver);
						break;
				}

				UI.Modal = ModalMode.Dialog;
				
				TransitionApproveAction = () =>
				{
					CompleteTransition(screen, type, secondaryScreen);
				};

				UI.TransitionDialog.SetActive(true);
			}
			else if (dialog is PickRewardTransitionDialog)
			{
				switch (target)
				{
					case TransitionTarget.Bonus:
						Background.SendMessage("ShowBonusTransition", dialog, SendMessageOptions.DontRequireReceiver);
						break;
					case TransitionTarget.Progressive:
						Background.SendMessage("ShowProgressiveTransition", dialog, SendMessageOptions.DontRequireReceiver);
						break;
					case TransitionTarget.FreeSpinSlot:
						Background.SendMessage("ShowFreeSpinTransition", dialog, SendMessageOptions.DontRequireReceiver);
						break;
				}

				UI.Modal = ModalMode.Dialog;

				TransitionApproveAction = () =>
				{
					CompleteTransition(screen, type, secondaryScreen);
				};

				// This handler is added each time a pick-reward dialog is passed in.
				dialog.OnComplete += () => UITransitionConfirm();
			}
		}
		else
		{
			CompleteTransition(screen, type, secondaryScreen);
		}
	}

	/// <summary>
	/// Times passed to SolidColorTransition are fade-in, hold, fade-out and final wait: FlashWhite
	/// uses 0.1, 1, 3 and 0 s; FlashWhiteFast 0.1, 0.1, 0.1 and 2 s; FlashWhiteSuperFast 0.1 s
	/// each; FadeBlack 1, 1, 1 and 0 s. Any other type swaps screens at once.
	/// </summary>
	public void CompleteTransition(ScreenBehavior screen, TransitionType type, ScreenBehavior secondaryScreen = null)
	{
		// UI can be null after OnDestroy or before Start, so it is found again here.
		if (UI == null)
		{
			UI = (UILogic)FindObjectOfType(typeof(UILogic));
		}

		if (type == TransitionType.Flip)
		{
			EndFlipTransition(screen, secondaryScreen);
		}
		else if (type == TransitionType.FlashWhite)
		{
			UI.UpdateLargeNotif(null);
			StartCoroutine(SolidColorTransition(screen, new Color(1, 1, 1, 1), 0.1f, 1, 3, 0, false, secondaryScreen));
		}
		else if (type == TransitionType.FlashWhiteFast)
		{
			UI.UpdateLargeNotif(null);
			StartCoroutine(SolidColorTransition(screen, new Color(1, 1, 1, 1), 0.1f, 0.1f, 0.1f, 2, false, secondaryScreen));
		}
		else if (type == TransitionType.FlashWhiteSuperFast)
		{
			UI.UpdateLargeNotif(null);
			StartCoroutine(SolidColorTransition(screen, new Color(1, 1, 1, 1), 0.1f, 0.1f, 0.1f, 0.1f, false, secondaryScreen));
		}
		else if (type == TransitionType.FadeBlack)
		{
			UI.UpdateLargeNotif(null);
			StartCoroutine(SolidColorTransition(screen, new Color(0, 0, 0, 1), 1, 1, 1, 0, false, secondaryScreen));
		}
		else
		{
			UI.UpdateLargeNotif(null);

			Background.SendMessage("HideTransition", SendMessageOptions.DontRequireReceiver);
			UI.Modal = ModalMode.Off;
			RaiseTransitionMidway();

			// Every screen is hidden before the target is shown, so only the target and any
			// secondary screen stay active.
			for (int i = 0; i < Screens.Length; i++)
			{
				ToggleVisibility(Screens[i], false);
			}

			if (secondaryScreen != null)
			{
				ToggleVisibility(secondaryScreen, true);
			}
			ToggleVisibility(screen, true);
			CurrentScreen = screen;
			UI.Camera.transform.position = Vector3.zero;

			RaiseTransitionComplete();
		}
	}

	/// <summary>
	/// Fades the overlay in and swaps screens while it is opaque, raising TransitionMidway, then
	/// holds, fades out, waits and raises TransitionComplete. With inTime 1, each step adds
	/// deltaTime/1, so the overlay is full after about one second of accumulated delta time; alpha
	/// is then set to exactly 1.
	/// </summary>
	public IEnumerator SolidColorTransition(ScreenBehavior screen, Color color, float inTime, float waitTime, float outTime, float completionWaitTime, bool hideUI = false, ScreenBehavior secondaryScreen = null)
	{
		FadeAlpha = 0;
		Fade = new Texture2D(1, 1);
		Fade.SetPixel(0, 0, color);
		Fade.Apply();

		while (FadeAlpha < 1)
		{
			FadeAlpha += Time.deltaTime / inTime;
			yield return new WaitForFixedUpdate();
		}

		FadeAlpha = 1;

		Background.SendMessage("HideTransition", SendMessageOptions.DontRequireReceiver);
		UI.Modal = ModalMode.Off;
		RaiseTransitionMidway();

		for (int i = 0; i < Screens.Length; i++)
		{
			ToggleVisibility(Screens[i], false);
		}

		if (secondaryScreen != null)
		{
			ToggleVisibility(secondaryScreen, true);
		}
		ToggleVisibility(screen, true);
		CurrentScreen = screen;
		UI.Camera.transform.position = Vector3.zero;

		yield return new WaitForSeconds(waitTime);

		while (FadeAlpha > 0)
		{
			FadeAlpha -= Time.deltaTime / outTime;
			yield return new WaitForFixedUpdate();
		}

		FadeAlpha = 0;
		Fade = null;

		yield return new WaitForSeconds(completionWaitTime);

		RaiseTransitionComplete();
	}

	/// <summary>
	/// UISpin ignores presses until Time.time passes this value. LockSpinButton(2) at time 10
	/// accepts spins only after 12.
	/// </summary>
	private float ValidSpinTime;
	public void LockSpinButton(float delta)
	{
		ValidSpinTime = Time.time + delta;
	}

	public float GetValidSpinTime()
	{
		return ValidSpinTime;
	} 

	float lastSpinClick;
	bool spinDown = false;
	/// <summary>
	/// A press spins at once unless autospin is on. Unless it follows a forced autospin, it then
	/// turns autospin off, so a press during autospin stops it without a new spin. It also starts
	/// the hold check.
	/// </summary>
	public void UISpin_Down()
	{
		spinDown = true;
		if (!Autospinning)
		{
			UISpin();
		}
		lastSpinClick = Time.time;
		StartCoroutine(HoldSpin());
		if (!ForceAutoSpinning)
		{
			Autospinning = false;
		}
		ForceAutoSpinning = false;
	}

	public void UISpin_Up()
	{
		spinDown = false;
	}

	/// <summary>
	/// After one second, autospin starts only if the button is still held and the latest press was
	/// at least 0.9 s ago. A press at 5.0 held to 6.0 qualifies; a re-press at 5.5 fails the first
	/// check and is judged by its own at 6.5.
	/// </summary>
	public IEnumerator HoldSpin()
	{
		yield return new WaitForSeconds(1.0f);
		if (spinDown && Time.time - lastSpinClick >= 0.9)
		{
			Autospinning = true;
			UISpin();
		}
		yield return null;
	}

	public void UISpin()
	{
		if (ValidSpinTime < Time.time) {
			UI.CurrentSlotMachineUI.ClearForSpin();

			if (CurrentScreen != null && CurrentScreen.GetComponent<SlotMachineView>() != null)
				CurrentScreen.GetComponent<SlotMachineView>().Spin();

			UI.CurrentSlotMachineUI.HideProgressiveToasters(true);		
		}
	}
	
	/// <summary>
	/// Used for the UI's autospin setting; the flag keeps the next UISpin_Down from cancelling the
	/// autospin it starts.
	/// </summary>
	public void EnableForceAutospin()
	{
		Autospinning = true;
		ForceAutoSpinning = true;
		UISpin();
	}
	
	public void DisableForceAutospin()
	{
		ForceAutoSpinning = false;
	}
	
	public void StartAutospin()
	{
		Autospinning = true;
		ForceAutoSpinning = false;
	}

	public void StopAutospin()
	{
		Autospinning = false;
	}

	/// <summary>
	/// Stops autospin, hides the UI transition dialog and runs the stored completion action.
	/// </summary>
	public void UITransitionConfirm()
	{
		Autospinning = false;

		if (UI != null && UI.TransitionDialog != null)
		{
			UI.TransitionDialog.SetActive(false);
		}

		if (TransitionApproveAction != null)
		{
			TransitionApproveAction();
		}
	}

	/// <summary>
	/// When the machine has no bet list for the level, the list without a machine name is used
	/// instead.
	/// </summary>
	public List<Bet> GetPossibleBets()
	{
		List<Bet> possibleBets = ConfigManager.Instance.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum, CurrentSlotMachine.Config.Name);

		if (possibleBets == null || possibleBets.Count == 0)
		{
			possibleBets = ConfigManager.Instance.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum, null);
		}

		return possibleBets;
	}

	/// <summary>
	/// Finds the highest bet not above current, using the stored bet when current is 0 or less,
	/// then steps by direction or, with maxBet, jumps to an end, clamping to the list. With bets
	/// 100, 200 and 500, current 50 and direction 0 give 100 if DefaultMinBet, else 500 at level 1
	/// or lower and 100 above it. Current 200 with +1 gives 500 and disables bet-up.
	/// </summary>
	public double AdjustBet(int direction, double current = 0, bool maxBet = false)
	{
		if (current <= 0)
		{
			current = UserManager.Instance.User.BetAmount;
		}

		List<Bet> possibleBets = GetPossibleBets();

		int currentIndex = 0;
		for (int i = 0; i < possibleBets.Count; i++)
		{
			if (possibleBets[i].BetAmount > current)
			{
				currentIndex = i - 1;
				break;
			}

			currentIndex = i;
		}
		if (maxBet && direction == 1)
		{
			currentIndex = possibleBets.Count - 1;
		}
		else if (maxBet && direction == -1)
		{
			currentIndex = 0;
		}
		else
		{
			currentIndex = currentIndex + direction;
		}

		if (currentIndex < 0)
		{
			if (direction == 0)
			{
				if (GameConfig.Instance.DefaultMinBet())
				{
					currentIndex = 0;
				}
				else
				{
					if (UserManager.Instance.User.Level.LevelNum <= 1)
					{
						currentIndex = possibleBets.Count - 1;
					}
					else
						currentIndex = 0;
				}
				
			}
			else
			{
				currentIndex = 0;	
			}
			
		}
		else if (currentIndex >= possibleBets.Count)
		{
			currentIndex = possibleBets.Count - 1;
		}

		bool canBetUp = currentIndex != possibleBets.Count - 1;
		bool canBetDown = currentIndex != 0;
		// As a side effect, every call refreshes the bet buttons, even when the caller discards
		// the result.
		UI.CurrentSlotMachineUI.UpdateBetButton(canBetUp, canBetDown);

		double returnValue = possibleBets[currentIndex].BetAmount;

		return returnValue;
	}

	public void UIAddBet()
	{
		// Bet is resynced from the stored amount even when the adjustment is refused.
		Bet = UserManager.Instance.User.BetAmount;

		if (!UI.UIAdjustmentsAllowed)
		{
			return;
		}

		CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
		Autospinning = false;

		if (!SecondaryUIEnabled)
		{
			return;
		}

		double prevBetAmount = Bet;
		Bet = UserManager.Instance.SetBet(AdjustBet(1));
		if(UI.TournamentWindow != null)
			UI.TournamentWindow.StartTournament("null");
		UI.CurrentSlotMachineUI.ModifyProgressiveUI(prevBetAmount, Bet);
		
		// The comparison is made as floats, so it is true when the bet did not change, for example
		// when already at the top bet.
		bool sameBet = Mathf.Approximately((float) Bet, (float) prevBetAmount);
		UI.CurrentSlotMachineUI.ShowBetReminder(sameBet, Bet);

		PlayBetButtonSound(true);
	}

	public void UISubBet()
	{
		Bet = UserManager.Instance.User.BetAmount;

		if (!UI.UIAdjustmentsAllowed)
		{
			return;
		}

		CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
		Autospinning = false;

		if (!SecondaryUIEnabled)
		{
			return;
		}

		double prevBetAmount = Bet;
		Bet = UserManager.Instance.SetBet(AdjustBet(-1));
		if(UI.TournamentWindow != null)
			UI.TournamentWindow.StartTournament("null");
		UI.CurrentSlotMachineUI.ModifyProgressiveUI(prevBetAmount, Bet);
		
		UI.CurrentSlotMachineUI.ShowBetReminder(false, Bet);

		PlayBetButtonSound(false);
	}
	
	/// <summary>
	/// Plays the sound for the current bet's position in the machine's bet list, with the index
	/// clamped to the length of BetButtonSounds. With six bets and four sounds, index 4 clamps to
	/// 3; going up, the top bet always plays the last sound. Nothing plays when the bet is not in
	/// that list. The down sound uses the same clamped index.
	/// </summary>
	private void PlayBetButtonSound(bool isAscending = true)
	{
		int audioArraySize = UI.CurrentSlotMachineUI.BetButtonSounds.Length;
		
		if (audioArraySize <= 0)
			return;
		
		List<Bet> possibleBets = ConfigManager.Instance.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum, CurrentSlotMachine.Config.Name);
		int betIndex = possibleBets.FindIndex(b => Mathf.Approximately((float)Bet, (float)b.BetAmount));

		if (betIndex < 0)
			return;

		int clampedIndex = betIndex >= audioArraySize ? (audioArraySize - 1) : betIndex;
		
		if (isAscending)
		{
			SlotsAudioManager.Instance.Play(betIndex == possibleBets.Count - 1 ? UI.CurrentSlotMachineUI.BetButtonSounds[UI.CurrentSlotMachineUI.BetButtonSounds.Length - 1] : UI.CurrentSlotMachineUI.BetButtonSounds[clampedIndex]);
		}
		else
		{
			SlotsAudioManager.Instance.Play(UI.CurrentSlotMachineUI.BetButtonSoundsDown[clampedIndex]);
		}
	}

	public void UIMaxBet()
	{
		if (!UI.UIAdjustmentsAllowed)
		{
			return;
		}

		CurrentScreen.GetComponent<SlotMachineView>().RaiseClearAnimations();
		Autospinning = false;

		if (!SecondaryUIEnabled)
		{
			return;
		}

		double prevBetAmount = Bet;
		// Passing maxBet with direction 1 always selects the last bet in the list.
		Bet = UserManager.Instance.SetBet(AdjustBet(1, 0, true));
		SlotsAudioManager.Instance.Play(
			UI.CurrentSlotMachineUI.BetButtonSounds[UI.CurrentSlotMachineUI.BetButtonSounds.Length - 1]);
		if(UI.TournamentWindow != null)
			UI.TournamentWindow.StartTournament("null");
		UI.CurrentSlotMachineUI.ModifyProgressiveUI(prevBetAmount, Bet);

		bool sameBet = Mathf.Approximately((float) Bet, (float) prevBetAmount);
		UI.CurrentSlotMachineUI.ShowBetReminder(sameBet, Bet);
	}

	/// <summary>
	/// Finds the list positions of newBet and the current Bet by exact equality, throwing if either
	/// is missing, and steps by their difference so AdjustBet clamps it and updates the buttons.
	/// AdjustBet steps from the stored user bet, so this relies on Bet and that amount being equal.
	/// </summary>
	public void UISetBet(double newBet)
	{
		List<Bet> possibleBets = GetPossibleBets();
		int newIndex = possibleBets.Select((bet, index) => new {bet, index}).First(pb => pb.bet.BetAmount == newBet).index;
		int curIndex = possibleBets.Select((bet, index) => new {bet, index}).First(pb => pb.bet.BetAmount == Bet).index;

		int diff = newIndex - curIndex;
		Bet = UserManager.Instance.SetBet(AdjustBet(diff));
	}

	public event EventHandler<SlotSelectEventArgs> OnSlotSelected;
	public event EventHandler OnGotoLobby;
	public event EventHandler OnDirectSlotJump;

	public void LoadLobby()
	{
		UI.Modal = ModalMode.Off;
		Application.LoadLevel("LobbyLoader");
	}

	/// <summary>
	/// A PickRandomBonusView is reset only when hidden; any other IBonusView is reset on both show
	/// and hide. Showing a screen sends its ScreenType to the background as a message name.
	/// </summary>
	public void ToggleVisibility(ScreenBehavior sb, bool value)
	{
		if (sb == null)
		{
			return;
		}

		if (!value && sb is PickRandomBonusView)
		{
			(sb as PickRandomBonusView).Reset();
		}
		else if (sb is IBonusView)
		{
			(sb as IBonusView).Reset();
		}

		sb.gameObject.SetActive(value);
		if (value)
		{
			Background.SendMessage(sb.ScreenType, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Reads false when there is no current screen, slot view or SlotsStateMachine. Setting it does
	/// nothing without a slot view; otherwise the spin button is updated, except under
	/// AutoSpinSlotsStateMachine, and the flag is written to the state machine.
	/// </summary>
	public bool Autospinning
	{
		get
		{
			if (CurrentScreen != null)
			{
				SlotMachineView smv = CurrentScreen.GetComponent<SlotMachineView>();
				if (smv != null)
				{
					SlotsStateMachine ssm = smv.GetStateMachine() as SlotsStateMachine;
					if (ssm != null)
					{
						return ssm.Autospinning;
					}
				}
			}

			return false;
		}
		set
		{
			if (CurrentScreen.GetComponent<SlotMachineView>() == null)
			{
				return;
			}
			if (!(CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() is AutoSpinSlotsStateMachine))
			{
				if (value)
				{
					UI.CurrentSlotMachineUI.SetSpinButtonState("autospin");
				}
				else
				{
					UI.CurrentSlotMachineUI.SetSpinButtonState("default");
				}
			}

			(CurrentScreen.GetComponent<SlotMachineView>().GetStateMachine() as SlotsStateMachine).Autospinning = value;
		}
	}

	public void ShowAllPaylines()
	{
		if (CurrentScreen is SlotMachineView)
		{
			(CurrentScreen as SlotMachineView).ShowAllPaylines();
		}
	}

	double bet;

	public double Bet
	{
		get
		{
			return bet;
		}
		// Also rescales the Exp symbol's value on the symbol pool: the scaled payout count times
		// the machine's experience multiplier, so a count of 10 with multiplier 2 gives 20.
		set
		{
			bet = value;

			if (CurrentScreen is SlotMachineView)
			{
				Payout expPayout = (CurrentScreen as SlotMachineView).Config.Payouts.Find(p => p.Symbol.Name == "Exp");
				if (expPayout != null)
				{
					SymbolViewPool.Instance.ChangeExpValue(expPayout.GetScaledPayout(value, UserManager.Instance.User).Count
						* UserManager.Instance.GetExpMultiplier(CurrentSlotMachine.Config.Name));
				}
			}
			
			UI.CurrentSlotMachineUI.Bet = bet;
		}
	}

	/// <summary>
	/// Spins run at 0.3 of normal speed only when the QuickAutospin experiment is 1, autospin is on
	/// and the user enabled quick autospin.
	/// </summary>
	public float SpinSpeedModifier
	{
		get
		{
			if(UserManager.Instance.GetExperiment("QuickAutospin") == 1 && Autospinning && UserManager.Instance.User.QuickAutoSpin)
			{
				return 0.3f;
			}

			return 1;
		}
	}

	public void DisplayFreeSpinDialog(double amount)
	{		
		UI.DisplayFreeSpinDialog(amount);

		// The background music is ducked for 5 seconds plus the value that Play returns for the
		// summary clip.
		float played = 5f;		
		played += SlotsAudioManager.Instance.Play(AudioReferences.Get("RewardSummaryDialog"));
		DuckBGAudio(played);
	}

	public void DuckBGAudio(float time)
	{
		Background.SendMessage("DuckBGAudio", time, SendMessageOptions.DontRequireReceiver);
	}

	public void FadeBGAudioToZero(float time)
	{
		Background.SendMessage("FadeBGAudioToZero", time, SendMessageOptions.DontRequireReceiver);
	}

	public void FadeBGAudioToOne(float time)
	{
		Background.SendMessage("FadeBGAudioToOne", time, SendMessageOptions.DontRequireReceiver);
	}
	
	void UI_OnShakeScreen()
	{
		CurrentScreen.Shake();
	}

	void UI_OnMusicPlayed(float obj)
	{
		DuckBGAudio(obj);
	}

	public bool TryRateAppFlow(double winMultiplier)
	{
		return UI.TryRateAppFlow(winMultiplier);
	}

	/// <summary>
	/// UI is found again before use. Machines with a custom info dialog and a prefab get that
	/// dialog, and others get the generic help dialog; in both cases Play leads to UIHelpClosed.
	/// </summary>
	public void ShowHelpDialog(string source)
	{
		if (CurrentPrimarySlotConfig.HasCustomInfoDialog && InfoAndPaylinesPrefab != null)
		{
			UI = (UILogic)FindObjectOfType(typeof(UILogic));
			
			IndividualMachineInfoDialog dialog = CreateMachineInfoDialog();
			dialog.Init(CurrentPrimarySlotConfig, source, InfoAndPaylinesPrefab);
			dialog.OnPlayClicked += UIHelpClosed;
			UI.DialogManager.Queue(dialog);
		}
		else
		{
			UI = (UILogic)FindObjectOfType(typeof(UILogic));
			
			HelpDialog helpDialog = UI.DialogManager.CreateDialog<HelpDialog>("LoadingPanel", "DialogPrefabs/");
			helpDialog.BuildDialog(CurrentPrimarySlotConfig, ArtSet);
			helpDialog.OnPlayClicked += UIHelpClosed;
			UI.DialogManager.Queue(helpDialog);
		}
	}

	/// <summary>
	/// Moves both the main and free-spin slot views to the same named position so they stay
	/// aligned.
	/// </summary>
	public void ShiftSlotMachine(string position, bool animate = true)
	{
		if (MainSlot != null)
		{
			MainSlot.GetComponent<SlotMachineView>().SetPosition(position, animate);
		}

		if (FreeSpinSlot != null)
		{
			FreeSpinSlot.GetComponent<SlotMachineView>().SetPosition(position, animate);
		}
	}

	public void TriggerEffect(TriggerPoint trigger)
	{
		Background.SendMessage("TriggerEffects", trigger, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// The dialog component goes on a new GameObject that the dialog manager parents for display.
	/// </summary>
	private IndividualMachineInfoDialog CreateMachineInfoDialog()
	{
		GameObject newObject = new GameObject();
		IndividualMachineInfoDialog newDialog = newObject.AddComponent<IndividualMachineInfoDialog>();
		UI.DialogManager.SetParentFor(newObject);
		
		return newDialog;
	}
}
