/*
 * Coordinates the slot machine scene's on-screen feedback. It relays button presses outward as
 * events, opens and queues dialogs through a DialogManager built in Start, runs timed HOTween
 * sequences for win popups, free-spin summaries and the modal fade, and positions toasters before
 * handing them to a ToasterManager. Start must run before most methods, because it creates
 * DialogManager and the toaster manager, reads the modal background's alpha and subscribes to the
 * big-win, rate-app and challenge sources. The machine-specific UI is loaded from Resources by
 * InitMachineUI and stored in CurrentSlotMachineUI, which many methods then call without a null
 * check.
 */
using UnityEngine;
using Engine;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;
using Wellezo.Economy;

//A centralized script for managing UI

public class UILogic : MonoBehaviour
{
	//Array of the UI thats a segment of the slot machine
	public GameObject[] SlotUI;
	public GameObject ModalBG;
	/// <summary>
	/// Opacity read from ModalBG's sprite in Start; ShowModalBG later fades ModalPrefab up to this
	/// value rather than to full opacity.
	/// </summary>
	private float ModalBGAlpha;

	//Notification and winning display text
	public tk2dTextMesh NotifDisplay;
	public tk2dTextMesh LargeNotifDisplay;
	public tk2dTextMesh BoardWinDisplay;
	public tk2dFontData BigWinFont;
	public tk2dFontData NormalWinFont;
	public GameObject TransitionDialog;

    public GenericTextDialog GenericTextDialog;

	public GameObject FreeSpinSummaryDialog;

	public BigWin BigWin;
	public GameObject BetReminderDialog;
	public tk2dTextMesh BetReminderAmount;
	public RateAppFlow RateAppFlow;

	public GameObject CoinDropEmitter;
	public GameObject CoinExplosion;
	public AchievementDialog AchievementsDialog;
	public TournamentWindow TournamentWindow;
	public YoloTournamentWindow YoloTournamentWindowPrefab;
    public CrossPromoMachineLogic CrossPromoWindow;

	public FlyupText FlyupTextPrefab;
	public Camera FlipCamera;
	public Camera Camera;
	public Shader FlashingShader;
	public Shader NormalShader;
	public ToasterView ToasterPrefab;
	public ToasterView SlicedToasterPrefab;
    public VIPToasterView VIPToasterPrefab;
    public ChallengeToasterView ChallengeToasterPrefab;
    public ChallengeToasterViewV2 ChallengeToasterPrefabV2;
    public Assets.SlotMachineLogic.ToasterManager Toaster { get; private set; }
    /// <summary>
    /// The last challenge toaster queued; ShowChallengeToaster dismisses it before queueing the
    /// next, so progress updates replace each other instead of stacking.
    /// </summary>
    private Assets.SlotMachineLogic.ToasterConfig ChallengeToasterConfig;
    public Assets.SlotMachineLogic.DialogManager DialogManager;
	public GameObject DialogLayer;
	public GameObject ModalPrefab;

	/// <summary>
	/// Events initialised with an empty delegate can be raised without a null check;
	/// OnJumpToMachine, PreGotoLobbyAction and OnDialogBlockComplete have no default, so their
	/// raisers must check for null first.
	/// </summary>
	public event Action OnShakeScreen = delegate { };

	public event Action OnDisplayingHelp = delegate { };
	public event Action<float> OnMusicPlayed = delegate { };

	private GameLogic m_game;
	/// <summary>
	/// Looked up with FindObjectOfType on first read and cached; if no GameLogic exists, the lookup
	/// repeats on every read and returns null.
	/// </summary>
	public GameLogic Game
	{
		get 
		{
			if (m_game == null) {
				m_game = (GameLogic) FindObjectOfType (typeof(GameLogic));
			}
			return m_game;
		}
		private set { m_game = value; }
	}

    private SimpleMachineRoot m_simpleRoot;
    /// <summary>
    /// Same lazy lookup and caching as Game; it stays null and keeps searching while no
    /// SimpleMachineRoot is in the scene.
    /// </summary>
    public SimpleMachineRoot SimpleRoot
    {
        get
        {
            if (m_simpleRoot == null)
            {
                m_simpleRoot = (SimpleMachineRoot)FindObjectOfType(typeof(SimpleMachineRoot));
            }
            return m_simpleRoot;
        }
        private set { m_simpleRoot = value; }
    }

	//The tween for the handling the Big Win moment. (Explosion,  rolling up,  activate sign)
	private Sequence BigWinTween;

	/// <summary>
	/// Commit makes the tk2d text mesh rebuild with the new string; with no NotifDisplay assigned
	/// the call does nothing.
	/// </summary>
	public void UpdateNotif (string text)
	{
		if (NotifDisplay != null) {
			NotifDisplay.text = text;
			NotifDisplay.Commit ();
		}
	}

	/// <summary>
	/// Only the y of the local position changes; x and z keep their current values.
	/// </summary>
	public void SetLargeNotifLocation (float y)
	{
		if (LargeNotifDisplay != null) {
			Vector3 currentPos = LargeNotifDisplay.transform.localPosition;
			currentPos.y = y;
			LargeNotifDisplay.transform.localPosition = currentPos;
		}
	}

	/// <summary>
	/// A null or empty string hides the large notification instead of showing blank text; any
	/// non-empty text reactivates it before setting it.
	/// </summary>
	public void UpdateLargeNotif (string text)
	{
		if (LargeNotifDisplay != null && !string.IsNullOrEmpty(text)) {
			LargeNotifDisplay.gameObject.SetActive (true);
			LargeNotifDisplay.text = text;
			LargeNotifDisplay.Commit ();
		}else if(LargeNotifDisplay != null){
			LargeNotifDisplay.gameObject.SetActive (false);
		}
	}

    /// <summary>
    /// Coroutine started by Instance_OnRewardLink. It downloads
    /// REMOTE_GAME_BASE/Rewards/&lt;rewardID&gt;.bytes, wraps the raw bytes in a stream for a
    /// UserMod and runs it against the current user. Logging, the credit refresh and
    /// OnRewardRedeemed happen only when both the request and TryExecuteMod succeed; any failure
    /// ends the coroutine with no feedback.
    /// </summary>
    public System.Collections.IEnumerator RedeemReward(string rewardID)
    {
        var usermodwww = UnityEngine.Networking.UnityWebRequest.Get(PlatformConstants.REMOTE_GAME_BASE + "/Rewards/" + rewardID + ".bytes");
        yield return usermodwww.Send();

        if (usermodwww.IsSuccessfulRequest())
        {
            Stream modStream = new MemoryStream(usermodwww.downloadHandler.data);
            var mod = new UserMod(modStream);
            if (mod.TryExecuteMod(UserManager.Instance.User))
            {
                StatsManager.Instance.LogEvent("Reward_Executed", new Dictionary<string, object>() { { "Version", mod.Version } }, false, 0L, true, 0d);

				// The machine UI may not exist when a reward arrives, so the credit display
				// refresh is guarded.
				if (CurrentSlotMachineUI != null)
				{
					CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false, false);
				}

                // The handler receives the mod's Message as its text.
                if (OnRewardRedeemed != null)
                {
                    OnRewardRedeemed(mod.Message);
                }
            }
        }

        yield return null;
    }

	/// <summary>
	/// Gates the menu button and the Escape shortcut in Update; nothing in this class sets it.
	/// </summary>
	public bool UIAdjustmentsAllowed { get; set; }
    public event Action<string> OnRewardRedeemed = delegate { };

	/// <summary>
	/// True when any dialog DialogManager currently holds is flagged blockingDialog;
	/// RateAppFlow_OnClose uses it to decide whether to signal OnDialogBlockComplete.
	/// </summary>
	public bool HasDialogBlock(){
        return DialogManager.GetCurrentDialogs().Where(d => d.blockingDialog).ToList().Count > 0;
	}

	/// <summary>
	/// Lets outside code raise OnDialogBlockComplete; that event has no default handler, hence the
	/// null check.
	/// </summary>
	public void CompleteDialogBlock()
	{
		if (OnDialogBlockComplete != null)
		{
            OnDialogBlockComplete();
		}
	}

	private ModalMode modal;
	/// <summary>
	/// Off and Blocked hide ModalBG. Dialog, UI and Machine show it and move it to a fixed z for
	/// each mode, leaving x and y untouched. A mode not named in the switch shows the background at
	/// whatever z it already had.
	/// </summary>
	public ModalMode Modal {
		get {
			return modal;
		}
		set {
			modal = value;
			if (modal == ModalMode.Off ||
			    modal == ModalMode.Blocked) {
				ModalBG.SetActive (false);
			} else {
				ModalBG.SetActive (true);

				Vector3 pos = ModalBG.transform.localPosition;

				switch (modal) {
				case ModalMode.Dialog:
					pos.z = -18.38f;
					break;
				case ModalMode.UI:
					pos.z = 237.137f;
					break;
				case ModalMode.Machine:
					pos.z = 998.077f;
					break;
				}

				ModalBG.transform.localPosition = pos;
			}
		}
	}

	/// <summary>
	/// Runs the reward download as a coroutine on this component, so it stops if this object is
	/// destroyed or its GameObject deactivated.
	/// </summary>
	private void Instance_OnRewardLink (string rewardID) {
        StartCoroutine(this.RedeemReward(rewardID));
    }

	/// <summary>
	/// Needs CurrentSlotMachineUI to exist; the credit display is refreshed before the roll-up
	/// sound plays.
	/// </summary>
	public void RedeemedCreditsDialog_OnClose ()
	{
		CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false, false);
		SlotsAudioManager.Instance.Play ((Resources.Load ("Audio/CreditsRollUp") as AudioClip), 1f, 0, -1);
	}

	private void RateAppFlow_OnCreditUpdate ()
	{
        CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false, false);
	}

	void Start ()
	{
		//Sets the transparency sort mode,  otherwise it will not render properly
		FlipCamera.transparencySortMode = TransparencySortMode.Orthographic;

		//Disable the flipping camera
		FlipCamera.gameObject.SetActive (false);

        // Big-win shake and music notifications are re-raised through this class's own
        // OnShakeScreen and OnMusicPlayed events, so listeners only need to subscribe here.
        BigWin.OnShakeScreen += new System.Action(this.BigWinShake);
        BigWin.OnMusicPlayed += BigWin_OnMusicPlayed;
		RateAppFlow.OnClose += RateAppFlow_OnClose;
		RateAppFlow.OnCreditUpdate += RateAppFlow_OnCreditUpdate;

		// The modal background starts hidden; the alpha on the next line is read from its sprite
		// whether or not it is active.
		Modal = ModalMode.Blocked;
		ModalBGAlpha = ModalBG.GetComponent<tk2dSprite>().color.a;

		// Toaster stays null without a prefab, and every toaster method below then returns without
		// queueing anything.
		if (ToasterPrefab != null)
		{
			Toaster = new Assets.SlotMachineLogic.ToasterManager(ToasterPrefab);
		}

		// Every dialog method in this class goes through this manager, so none of them can be used
		// before Start has run.
		DialogManager = new Assets.SlotMachineLogic.DialogManager(this);

        // Challenge progress callbacks arrive with previous and current progress and go straight
        // to ShowChallengeToaster.
        ChallengeManager.Instance.OnChallengeInterval += new Action<Challenge, double, double>(ShowChallengeToaster);

        // These managers get the current user and either the dialog manager or this UI, so they
        // must be initialised after DialogManager is created.
        EmailRequestManager.Instance.Init(UserManager.Instance.User, DialogManager);
        RocketCardManager.Instance.Init(UserManager.Instance.User, this);
        MachineEventManager.Instance.Init(UserManager.Instance.User, this);
	}

	/// <summary>
	/// Picks the prefab name from the config's MachineUIType, else from the global managed
	/// config's, else the default; a type of "X" loads MachineUI/XMachineSpecificUI. Does nothing
	/// while a machine UI exists, so DestroyMachineUI must be called first to switch machines.
	/// </summary>
	public void InitMachineUI(Engine.SlotConfig config = null)
	{
		if (CurrentSlotMachineUI == null)
		{
            string machineUI = "DefaultMachineSpecificUI";
            if (config != null && config.MachineUIType != null)
            {
                machineUI = config.MachineUIType + "MachineSpecificUI";
            }
            else if (GameConfig.Instance.ManagedGameConfig.MachineUIType != null)
            {
                machineUI = GameConfig.Instance.ManagedGameConfig.MachineUIType + "MachineSpecificUI";
            }

			// A name with no matching prefab under Resources yields null here, and the
			// instantiation below then throws.
			GameObject machineUIPrefab = Resources.Load ("MachineUI/" + machineUI) as GameObject;
			machineUIPrefab = Instantiate (machineUIPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			BaseMachineSpecificUI machineSpecificUI = machineUIPrefab.GetComponent<BaseMachineSpecificUI> ();
			// config may be null (the default argument) and is passed to the machine UI unchanged.
			machineSpecificUI.SlotConfig = config;
			CurrentSlotMachineUI = machineSpecificUI;

			// Parents the new machine UI under SlotMachineUIParent.
			Radical.SetParent (CurrentSlotMachineUI.gameObject, SlotMachineUIParent);
		}
	}
	/// <summary>
	/// Destroys the whole machine UI GameObject and clears the reference so InitMachineUI will load
	/// a new one.
	/// </summary>
	public void DestroyMachineUI()
	{
		if (CurrentSlotMachineUI != null)
		{
			Destroy(CurrentSlotMachineUI.gameObject);
			CurrentSlotMachineUI = null;
		}
	}

	public BaseMachineSpecificUI CurrentSlotMachineUI;
	public GameObject SlotMachineUIParent;

	void Update ()
	{
		// Escape bypasses GotoLobby, so neither PreGotoLobbyAction nor the open-dialog check in
		// GotoLobbyAction applies; dialogs are closed and the user saved before OnGotoLobby fires.
		if (UIAdjustmentsAllowed && Input.GetKeyDown(KeyCode.Escape)) {
			DialogManager.CloseAllDialogs();
			UserManager.Instance.Save(true);
			OnGotoLobby(this, EventArgs.Empty);
		}
		// The toaster manager is ticked once per frame from here.
		if (Toaster != null)
		{
			Toaster.Update();
		}
	}

	private void BigWin_OnMusicPlayed (float obj)
	{
		OnMusicPlayed(obj);
	}

	public event Action<string, string, bool> OnJumpToMachine;

	//Used for handling the display of bonus wins
	public void DisplayFreeSpinDialog(double amount)
	{
        // Local lookup that shadows the Game property. Timeline: the summary drops in from y=400
        // over 0.5s and holds for 2.5s, so at 3s it hides and emission stops. The separate 4s
        // sequence then deactivates the emitter, leaving about one second for particles already
        // emitted. The main slot's z is applied to the summary dialog's position.
        GameLogic Game = (GameLogic)FindObjectOfType (typeof(GameLogic));

		//Grab a reference to the z of the mainslot,  so that the coin drop is lined up with it
		float zPos = Game.MainSlot.transform.position.z;

		if (CoinDropEmitter != null) {
			//Set the coin drop at the same z as the mainslot,  and enable emission
			CoinDropEmitter.GetComponent<ParticleSystem>().enableEmission = true;
			CoinDropEmitter.SetActive (true);
			SlotsAudioManager.Instance.Play ((Resources.Load ("Audio/PayoutSound") as AudioClip), 1f, 0, -1);
		}

		//On display the text,  displaying the total awarded credit
		FreeSpinSummaryDialog.SetActive (true);

		// The amount goes through Util.CreditFormat with optional decimals; the tk2d mesh needs
		// Commit to show the new text.
		FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh> ().text = "You won " + Util.CreditFormat (amount, false, false, Util.DecimalFormat.OptionalDecimals) + " credits!";
		FreeSpinSummaryDialog.GetComponentInChildren<tk2dTextMesh> ().Commit ();

		//Tween the location of the free spin summary to come in,  from the top of the screen
		FreeSpinSummaryDialog.transform.localPosition = new Vector3 (FreeSpinSummaryDialog.transform.localPosition.x, 400f, zPos);
		Sequence DisplayFreeSpinDialogSequence = new Sequence ();
		// The target keeps the z just assigned from the main slot, so only x and y animate, ending
		// at 0,0.
		DisplayFreeSpinDialogSequence.Append (HOTween.To (FreeSpinSummaryDialog.transform, 0.5f, new TweenParms ().Prop ("localPosition", new Vector3 (0f, 0f, FreeSpinSummaryDialog.transform.localPosition.z)).Ease (EaseType.EaseOutBack)));

		//Wait for a bit,  then remove the dialog from the scene,  and then stopped emission
		DisplayFreeSpinDialogSequence.AppendInterval (2.5f);
		DisplayFreeSpinDialogSequence.AppendCallback (() => {
			FreeSpinSummaryDialog.SetActive (false);
			if (CoinDropEmitter != null) {
				CoinDropEmitter.GetComponent<ParticleSystem>().enableEmission = false;
			}
		}
		);

		DisplayFreeSpinDialogSequence.Play ();

		//Do a bit of clean up if the coin drop emission if its not handled by the above tween
		Sequence freeSpinSeq = new Sequence ();
		freeSpinSeq.AppendInterval (4f);
		freeSpinSeq.AppendCallback (() => {
			if (CoinDropEmitter != null) {
				CoinDropEmitter.SetActive (false);
			}
		}
		);

		freeSpinSeq.Play ();
	}

#region menu

    public event Action OnUIMenuClicked = delegate { };
	public void UIMenu ()
	{
		// Only the menu relay is gated by UIAdjustmentsAllowed; the spin, bet, auto-spin and
		// transition relays below fire unconditionally.
		if (UIAdjustmentsAllowed) {
            OnUIMenuClicked();
		}
    }

    public event Action OnUISpin_Down = delegate { };
	public void UISpin_Down ()
	{
        OnUISpin_Down();
    }

    public event Action OnUISpin_Up = delegate { };
	public void UISpin_Up ()
	{
        OnUISpin_Up();
    }

    public event Action OnSetAutoSpin = delegate { };
	public void SetAutoSpin ()
	{
        OnSetAutoSpin();
	}

    public event Action OnUnsetAutoSpin = delegate { };
	public void UnsetAutoSpin ()
	{
        OnUnsetAutoSpin();
	}

    public event Action OnStopAutoSpin = delegate { };
	public void StopAutoSpin ()
	{
        OnStopAutoSpin();
	}
    public event Action OnUISpin = delegate { };
	public void UISpin ()
	{
        OnUISpin();
    }

    public event Action OnUIAddBet = delegate { };
	public void UIAddBet ()
	{
        OnUIAddBet();
    }

    public event Action OnUISubBet = delegate { };
	public void UISubBet ()
	{
        OnUISubBet();
    }

    public event Action OnUIMaxBet = delegate { };
	public void UIMaxBet ()
	{
        OnUIMaxBet();
    }

    public event Action OnUITransitionConfirm = delegate { };
	public void UITransitionConfirm ()
	{
        OnUITransitionConfirm();
    }

	/// <summary>
	/// Opens the purchase dialog with "addCreditsButton" as its source.
	/// </summary>
	public void UIShowPurchaseDialog ()
	{
		ShowPurchaseDialog ("addCreditsButton");
	}

	/// <summary>
	/// The dialog is queued first and then subscribed to for clicks and settings changes; it is
	/// returned so callers can attach more handlers.
	/// </summary>
	public MenuDialog OpenMenu (string source = "lobby")
	{
        var dialog = DialogManager.CreateDialog<MenuDialog>("MenuDialog", "DialogPrefabs/");
		dialog.Init (source);

		DialogManager.Queue (dialog);

		dialog.OnClick += MenuDialog_OnClick;
		dialog.OnSoundSettingsChanged += NotifySoundSettingsChanged;
		dialog.OnTournamentSettingsChanged += NotifyTournamentSettings;

		return dialog;
	}

	public event EventHandler OnGotoLobby = delegate { };
	/// <summary>
	/// Close only resets Modal to Off. Support shows a generic dialog with SUPPORT_EMAIL and the
	/// user id, and its OK action logs and opens the support email. TermOfService and Marquee open
	/// their own dialogs, and any action not listed does nothing.
	/// </summary>
	private void MenuDialog_OnClick (object sender, MenuEventArgs e)
	{
		switch (e.ClickAction) {
			case ClickAction.Close:
				Modal = ModalMode.Off;
				break;
			case ClickAction.Map:
				GotoLobby ();
				break;
			case ClickAction.Purchase:
                ShowPurchaseDialog("menu");
				break;
			case ClickAction.Help:
				ShowHelpDialog ();
				break;
			case ClickAction.Support:
                var dialog = DialogManager.CreateDialog<GenericDialog>("GenericDialog", "DialogPrefabs/");

                dialog.Init(string.Empty, 
                    "Press OK to send a support email.\nEmail: " + PlatformConstants.SUPPORT_EMAIL + "\nSupport id: " + UserManager.Instance.User.UserID, () =>
                {
					StatsManager.Instance.QuickEvent("UI_Menu_Support", true);
					UserManager.Instance.InvokeSupportEmail("Menu");
                }, true, true);

                DialogManager.Queue(dialog);
				break;
            case ClickAction.TermOfService:
                var termsDialog = DialogManager.CreateDialog<TermsOfServiceDialog>("TermsOfService", "DialogPrefabs/");
                termsDialog.Init();

                DialogManager.Queue(termsDialog);
                break;
			case ClickAction.Marquee:
				var bet_list = DialogManager.CreateDialog<MarqueeDialog>("MarqueeDialog", "DialogPrefabs/");
				bet_list.Init();

				DialogManager.Queue(bet_list);
			break;
		}
	}

	/// <summary>
	/// Subscribers receive GotoLobbyAction as a continuation and decide when, or whether, to call
	/// it; with no subscriber the lobby transition runs immediately.
	/// </summary>
	public event Action<Action> PreGotoLobbyAction;
	public void GotoLobby ()
	{
		if (PreGotoLobbyAction != null) {
			PreGotoLobbyAction(GotoLobbyAction);
		} else {
			GotoLobbyAction();
		} 
	}

	/// <summary>
	/// With a GameLogic present, leaving happens only when SecondaryUIEnabled is true and no dialog
	/// is current; otherwise the call does nothing. Without a GameLogic it always logs, saves the
	/// user and raises OnGotoLobby.
	/// </summary>
	private void GotoLobbyAction ()
	{
		GameLogic Game = (GameLogic)FindObjectOfType (typeof(GameLogic));
		if (Game != null)
		{
			if (Game.SecondaryUIEnabled && DialogManager.GetCurrentDialogs().Count == 0)
			{
				StatsManager.Instance.QuickEvent("UI_Menu_ReturnToMap", false);
				UserManager.Instance.Save(true);
				OnGotoLobby(this, EventArgs.Empty);
			}
		}
		else
		{
			StatsManager.Instance.QuickEvent("UI_Menu_ReturnToMap", false);
			UserManager.Instance.Save(true);
			OnGotoLobby(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// OnDisplayingHelp fires even when no GameLogic is found to show the help dialog.
	/// </summary>
	public void ShowHelpDialog () 
	{
        StatsManager.Instance.QuickEvent("UI_Menu_Help", false); 
		GameLogic gameLogic = (GameLogic) UnityEngine.Object.FindObjectOfType(typeof(GameLogic));
		if (gameLogic != null)
		{
            gameLogic.ShowHelpDialog(IndividualMachineInfoDialog.INFO_BUTTON);
        }
        OnDisplayingHelp();
	}

	public event Action OnSoundSettingsChanged = delegate { };
	/// <summary>
	/// Listeners are notified before the user's game volume is reapplied.
	/// </summary>
	public void NotifySoundSettingsChanged ()
	{
		OnSoundSettingsChanged();
		UserManager.Instance.UpdateGameVolume ();
	}

	public event Action OnTournamentSettingsChanged = delegate { };
	private void NotifyTournamentSettings ()
	{
		OnTournamentSettingsChanged ();
	}

#endregion

	/// <summary>
	/// Clones BoardWinDisplay as a floating popup, grows it, holds it, then flies it to the machine
	/// UI's WinDisplay and hands the value over via UpdateWin. For example, with time=3, a normal
	/// layout and no scrolling: timeDelay=0.5 and displayTime=3-(0.5+0.2+1)=1.3, so the total is
	/// 0.5+0.2+1.3+0.5=2.5. Big-win mode adds 0.5 to displayTime, making the total equal time.
	/// Needs a GameLogic and CurrentSlotMachineUI.
	/// </summary>
	public void ShowBoardWin (double value, float time, bool delta, bool scrolling, bool bigwinmode)
	{
		GameLogic Game = (GameLogic)FindObjectOfType (typeof(GameLogic));

		//Instantiate a text mesh instance,  and position it at the same place of the board win displayed
		tk2dTextMesh boardWinInstance = (tk2dTextMesh)Instantiate (BoardWinDisplay);
		boardWinInstance.transform.position = BoardWinDisplay.transform.position;
		boardWinInstance.gameObject.SetActive(false);

		//Time for alpha position switch
		float timeDelay = 0.5f;
		if (Game.CurrentPrimarySlotConfig.ClassicSlotsLayout) {
			timeDelay = 0;
		}
		if (scrolling)
		{
			timeDelay = 0;
		}
		float displayTime = time - (timeDelay + 0.2f + 1f);
		double scrollFrom = value;
		// Scrolling attaches a NumberTweenScript that counts from 0 to value over displayTime with
		// no start delay (timeDelay is 0 here), so the text starts at 0; otherwise the final value
		// is shown at once.
		if (scrolling) {
			NumberTweenScript numberTween = boardWinInstance.gameObject.AddComponent<NumberTweenScript> ();
			numberTween.Tween(0, value, displayTime, null, timeDelay);
			scrollFrom = 0;
		}
		boardWinInstance.text = Util.CreditFormat (scrollFrom);

		//Big win mode size
		if (bigwinmode) {
			displayTime += 0.5f;
			boardWinInstance.transform.position = BoardWinDisplay.transform.parent.position + new Vector3 (15, 160, 0);
			boardWinInstance.transform.localScale = new Vector3 (0.5f, 0.5f, 0.5f);

			boardWinInstance.font = BigWinFont;
			boardWinInstance.useGradient = false;
			boardWinInstance.color = Color.white;

			boardWinInstance.GetComponent<Renderer>().material.shader = FlashingShader;
		}
		//Do smaller display popup
		else {
			boardWinInstance.transform.position = BoardWinDisplay.transform.parent.position + new Vector3 (0, 280, 0);
			boardWinInstance.transform.localScale = new Vector3 (3, 3, 3);
			boardWinInstance.font = NormalWinFont;
			boardWinInstance.useGradient = true;
			boardWinInstance.color = new Color (254f / 255f, 163f / 255f, 27f / 255f);
            boardWinInstance.color2 = new Color (209f / 255f, 199f / 255f, 3f / 255);

			boardWinInstance.GetComponent<Renderer>().material.shader = NormalShader;
		}

		Vector3 to = new Vector3 (1, 1, 1);
		Vector3 toOriginal = new Vector3 (0.5f, 0.5f, 0.5f);

		//Handle repositioning of the board display for the classic slot UI
		if (Game.CurrentPrimarySlotConfig.ClassicSlotsLayout) {
			boardWinInstance.transform.position = BoardWinDisplay.transform.parent.position + new Vector3 (15, 96, 0);
			boardWinInstance.transform.localScale = new Vector3 (0.4f, 0.4f, 0.4f);
			to = new Vector3 (0.4f, 0.4f, 0.4f);
			toOriginal = new Vector3 (0.3f, 0.3f, 0.3f);
		}

		// Stored in fields so DestroyBoardWin can cut an in-flight popup short; a second call
		// replaces the references to the first popup.
		BoardWinDisplaySequence = new Sequence ();

		//Wait before showing the instance,  to avoid a flicker pop
		BoardWinDisplaySequence.AppendInterval (timeDelay);

		BoardWinDisplaySequence.AppendCallback (() => {
			boardWinInstance.gameObject.SetActive (true);}
		);

		//Tween to the proper scale for big or normal win display,  then wait,  then tween
		BoardWinDisplaySequence.Append (HOTween.To (boardWinInstance.transform, 0.2f, new TweenParms ().Prop ("localScale", to)));
		BoardWinDisplaySequence.AppendInterval (displayTime);
		// WinDisplay's position is read when the sequence is built, not when this step plays.
		BoardWinDisplaySequence.Append (HOTween.To (boardWinInstance.transform, 0.5f, new TweenParms ().Prop ("position", CurrentSlotMachineUI.WinDisplay.transform.position).Prop ("localScale", toOriginal)));

		//Destroy the object,  and display the board win in the slot machine display itself 
		BoardWinDisplaySequence.AppendCallback (() => {
			Destroy (boardWinInstance.gameObject);
            // delta is passed through to UpdateWin unchanged once the popup is gone.
            CurrentSlotMachineUI.UpdateWin(value, delta, false, 0);
		}
		);

		BoardWinDisplaySequence.Play ();


		BoardWinDisplayObject = boardWinInstance;
		this.BoardWinDisplaySequence = BoardWinDisplaySequence;
	}




	UnityEngine.Object BoardWinDisplayObject;
	Sequence BoardWinDisplaySequence;

	/// <summary>
	/// Destroys the stored popup reference and jumps its sequence to the end with HOTween's
	/// Complete.
	/// </summary>
	public void DestroyBoardWin(){
		if (BoardWinDisplayObject != null) {
			Destroy (BoardWinDisplayObject);
		}

		if (BoardWinDisplaySequence != null) {
			BoardWinDisplaySequence.Complete ();
		}
	}


	public void ShowBoardBigWin (float time, BigWinType type, Action actionOnHit = null)
	{
		// Activates the BigWin object, then hands the duration, type and optional hit callback to
		// FireBigWin.
		BigWin.gameObject.SetActive (true);
		BigWin.FireBigWin (time, type, actionOnHit);
	}

	//Used for handling the abruption of a Big Win moment,  ensuring that a normal win appears
	public void CancelBigWin ()
	{
		// Guarded so it can be called when no BigWin is assigned.
		if (BigWin != null) {
			BigWin.CancelBigWin ();
		}
	}

    public void ClearLevelAnimation()
    {
        // Requires CurrentSlotMachineUI to exist.
        this.CurrentSlotMachineUI.LevelUI.ClearAnimations();
	}

	/// <summary>
	/// Moves the BoardWinDisplay template itself to local (0,280,0) and places the clone there; the
	/// template stays moved. The clone starts at scale 3, shrinks to 1 in 0.2s, stays for time
	/// seconds and is then destroyed, and the null checks cover a clone destroyed elsewhere first.
	/// </summary>
	public void ShowBoardText(string text, float time)
	{
		//Instantiate a text mesh instance,  and position it at the half way offset of the big win
		tk2dTextMesh textMeshInstance = (tk2dTextMesh)Instantiate (BoardWinDisplay);
		textMeshInstance.transform.position = BoardWinDisplay.transform.position;

		BoardWinDisplay.transform.localPosition = new Vector3(0,280,0);

		textMeshInstance.text = text;
		textMeshInstance.Commit();

		textMeshInstance.transform.position = BoardWinDisplay.transform.position;
		textMeshInstance.transform.localScale = new Vector3 (3, 3, 3);

		Sequence soloPickSequence = new Sequence ();

		soloPickSequence.AppendCallback (() => {
			if (textMeshInstance != null) {
				textMeshInstance.gameObject.SetActive(true);
			}
		});

		//Tween to the proper scale,  then wait
		soloPickSequence.Append (HOTween.To (textMeshInstance.transform, 0.2f, new TweenParms ().Prop ("localScale", new Vector3 (1f, 1f, 1f))));
		soloPickSequence.AppendInterval (time);

		//Destroy the object
		soloPickSequence.AppendCallback (() => {
			if (textMeshInstance != null) {
				Destroy(textMeshInstance.gameObject);
			}
		});

		soloPickSequence.Play ();
	}

    /// <summary>
    /// The dialog's first action raises OnJumpToMachine with the config's Id, "Local" and true.
    /// There is no second action, the header and sound are on and cancelling is off.
    /// </summary>
    public GenericTextDialog ShowHighRollerUnlockDialog(Engine.HighRollerConfig config)
    {
        var text = "Congratulations, you've unlocked the High Roller Machine! You can access it from the lobby.";
        return ShowGenericTextDialog(text, () =>
            {
                if (OnJumpToMachine != null)
                {
                    OnJumpToMachine(config.Id, "Local", true);
                }
            },
            null, true, true, false);
    }

	/// <summary>
	/// The create, init and queue pattern that most dialog methods here follow; the returned dialog
	/// is already queued, so callers attach handlers afterwards.
	/// </summary>
	public GenericTextDialog ShowGenericTextDialog(string text, System.Action actionCallback = null, System.Action action2Callback = null, bool showHeader = true, bool playSound = true, bool allowCancel = false)
    {
		var dialog = DialogManager.CreateDialog<GenericTextDialog>("GenericTextDialog", "DialogPrefabs/");
		dialog.Init(text, actionCallback, action2Callback, showHeader, playSound, allowCancel);
		DialogManager.Queue(dialog);
		return dialog;
    }

    public GenericDialog ShowGenericDialog(string title, string text, System.Action actionCallback = null, bool allowCancel = false, bool closeOnAction = true)
    {
        var dialog = DialogManager.CreateDialog<GenericDialog>("GenericDialog", "DialogPrefabs/");
        dialog.Init(title, text, actionCallback, allowCancel, closeOnAction);
        DialogManager.Queue(dialog);
        return dialog;
    }

	/// <summary>
	/// Returns null both when the config needs no bet selection and when the prefab cannot be
	/// created.
	/// </summary>
	public SimpleProgressiveBetDialog ShowProgressiveJackpotDialog(Engine.SlotConfig config)
	{
		if (!SimpleProgressiveBetDialog.ShouldShowBetSelect(config))
		{
			return null;
		}
		var dialog = DialogManager.CreateDialog<SimpleProgressiveBetDialog>("SimpleProgressiveBetDialog", "DialogPrefabs/");
		if (dialog == null)
		{
			return null;
		}
		dialog.Init(config, CurrentSlotMachineUI);

		DialogManager.Queue(dialog);

		return dialog;
	}

    /// <summary>
    /// A dialog is returned only on the SaleDialogB path. No active sale returns null, and a sale
    /// with SkipToBuyPage opens the purchase dialog directly with source "&lt;sale key&gt;_skip"
    /// and still returns null.
    /// </summary>
    public SaleDialog ShowSaleDialog(Action onPurchaseComplete = null)
    {
        if (SaleManager.Instance.ActiveSale != null)
        {
            if (SaleManager.Instance.ActiveSale.SkipToBuyPage)
            {
                string page = SaleManager.Instance.ActiveSale.Key + "_skip";
                this.ShowPurchaseDialog(page, string.Empty, onPurchaseComplete);
            }
            else
            {
				var dialog = DialogManager.CreateDialog<SaleDialog>("SaleDialogB", "DialogPrefabs/");
                dialog.Initialize(onPurchaseComplete);

				DialogManager.Queue(dialog);
                return dialog;
            }
        }

        return null;
    }

	public VIPMemberDialog ShowVIPMemberDialog(bool showIntro, Vector3 from, string source, VIPMemberDialog.AnimationType openAnimation = VIPMemberDialog.AnimationType.Default, Action onOpen = null, bool skipQueue = false)
	{
        var dialog = DialogManager.CreateDialog<VIPMemberDialog>("VIPMemberDialog", "DialogPrefabs/");
        dialog.Init(showIntro, from, source, openAnimation);
		// onOpen is attached before queueing; a null onOpen adds nothing. skipQueue goes straight
		// to DialogManager.Queue.
		dialog.OnDialogOpen += onOpen;

		DialogManager.Queue(dialog, skipQueue);
		return dialog;
	}

    /// <summary>
    /// When a ResourceConfig exists, the paged dialog is used and honours page. Otherwise page is
    /// ignored and "MainPage" is always used. In that branch the deluxe experiment picks
    /// VIPDeluxePurchaseDialog from VIPPurchaseDialog_3 when a sweepstakes is active, else from
    /// VIPPurchaseDialog_2; without the experiment the plain VIPPurchaseDialog prefab is used.
    /// </summary>
    public VIPPurchaseDialog ShowPurchaseDialog(string source, string sourceSuffix = "", Action onPurchaseComplete = null, string page = "MainPage")
    {
        if (PlatformConstants.GetConfig<ResourceConfig>() != null)
        {
            var dialog = DialogManager.CreateDialog<VIPPurchaseDialogWithPages>("VIPPurchaseDialogWithPages", "DialogPrefabs/");
            dialog.Initialize(onPurchaseComplete, source, sourceSuffix, page);
            DialogManager.Queue(dialog);
            return dialog;
        }
        else
        {
            // check for sweepstakes.
            string dialogstring = "VIPPurchaseDialog_2";
            if (SweepstakesMananger.Instance.GetActiveSweepstakesOrNull() != null)
            {
                dialogstring = "VIPPurchaseDialog_3";
            }

			// HideSweepstakesDoggler is called before the non-paged dialog opens, and only in this
			// branch.
			HideSweepstakesDoggler();
            VIPPurchaseDialog dialog = CanShowDeluxeCollectBonusBuyPage() ? 
                (VIPPurchaseDialog)DialogManager.CreateDialog<VIPDeluxePurchaseDialog>(dialogstring, "DialogPrefabs/") :
                (VIPPurchaseDialog)DialogManager.CreateDialog<VIPPurchaseDialog>("VIPPurchaseDialog", "DialogPrefabs/");
            dialog.Initialize(onPurchaseComplete, source, sourceSuffix, "MainPage");

            DialogManager.Queue(dialog);
            return dialog;
        }
    }

    public SweepstakesIntroDialog ShowSweepstakesDialog(string source)
    {
		var dialog = DialogManager.CreateDialog<SweepstakesIntroDialog>("Dialog_Sweepstakes_Intro", "DialogPrefabs/");
		dialog.Init();
        DialogManager.Queue(dialog);

        return dialog;
    }

	/// <summary>
	/// Reuses a LevelUpV3Dialog already in the scene instead of creating one. With none, the
	/// completion handler runs at once so the bet reminder and OnLevelUpDialogClosed still happen.
	/// The level number is pushed out and VIP data refreshed in both cases.
	/// </summary>
	public void ShowLevelUpDialog(Level newLevel, bool hasNewBet, double newBet)
	{
		LevelUpV3Dialog levelUpDialog = (LevelUpV3Dialog)FindObjectOfType (typeof(LevelUpV3Dialog));
		if (levelUpDialog != null)
		{
			levelUpDialog.Init (newLevel, hasNewBet, newBet, this);
			levelUpDialog.OnComplete += LevelUpDialog_OnComplete;
		}
		else
		{
			LevelUpDialog_OnComplete(this, EventArgs.Empty);
		}
        Talvirio.RocketNetwork.Level = newLevel.LevelNum;
        UserManager.Instance.UpdateVIPData();
	}

    /// <summary>
    /// Choosing the wheel in this dialog raises OnGotoLobby directly, bypassing GotoLobby's hook
    /// and checks.
    /// </summary>
    public void ShowLevelUpSpinDialog(int level, int spinsGranted)
    {
        var dialog = DialogManager.CreateDialog<LevelUpSpinDialog>("LevelUpSpinDialog", "DialogPrefabs/");
        dialog.Init(level, spinsGranted);
        dialog.OnGotoWheel += OnLevelUpSpinDialogLobby;
        DialogManager.Queue(dialog);
    }

    private void OnLevelUpSpinDialogLobby()
    {
        OnGotoLobby(this, EventArgs.Empty);
    }

    public event Action OnLevelUpDialogClosed = delegate { };
    /// <summary>
    /// A level whose DialogType is "Bet" shows the bet reminder with the current bet, which needs a
    /// GameLogic and a machine UI; OnLevelUpDialogClosed fires either way.
    /// </summary>
    private void LevelUpDialog_OnComplete (object sender, EventArgs e) {
        if (UserManager.Instance.User.Level.DialogType == "Bet")
        {
            GameLogic Game = (GameLogic)FindObjectOfType(typeof(GameLogic));
            CurrentSlotMachineUI.ShowBetReminder (false, Game.Bet);
        }
        OnLevelUpDialogClosed();
	}

	public void BigWinShake()
	{
        OnShakeScreen();
	}

    #region ScaleUtils

    /// <summary>
    /// Every SlotUI entry must be non-null; the progressive UI is shown only when a machine UI
    /// exists.
    /// </summary>
    public void ActivateUI()
    {
        foreach (GameObject ui in SlotUI)
        {
            ui.SetActive(true);
        }
        if (CurrentSlotMachineUI != null) { CurrentSlotMachineUI.ShowProgressiveUI(); }
    }

    public void DeactivateUI()
    {
        foreach (GameObject ui in SlotUI)
        {
            ui.SetActive(false);
        }
        if (CurrentSlotMachineUI != null) { CurrentSlotMachineUI.HideProgressiveUI(); }
    }

	public void ActivateTournamentUI()
	{
		if (CurrentSlotMachineUI != null) { CurrentSlotMachineUI.ShowTournamentUI(); }
	}

	public void DeactivateTournamentUI()
	{
		if (CurrentSlotMachineUI != null) { CurrentSlotMachineUI.HideTournamentUI(); }
	}

	public static bool CanShowTournamentUI(string machineName)
	{
		// Returns false whenever RTTournamentManager.CanShow is true, so real-time and regular
		// tournament UI are not shown together. Otherwise it needs tournaments enabled for the
		// user, a tournament config for the machine and the TournamentsV2 experiment at exactly 1.
		if (RTTournamentManager.Instance.CanShow(UserManager.Instance))
		{
			return false;
		}

		return (!UserManager.Instance.User.TournamentsDisabled
			&& GameConfig.Instance.HasTournamentConfigForMachine(machineName)
			&& UserManager.Instance.GetExperiment("TournamentsV2") == 1);
	}

	public static bool CanShowCrossPromoUI(string machineName)
	{
        // Cross-promo needs an active cross promotion with a Machine placement, the XPromoMachine
        // experiment above 0 and no tournament UI for the machine, so the two never share a
        // machine.
        var xpromo = CrossPromotionManager.GetCrossPromotion();
        if (xpromo == null)
        {
            return false;
        }
		return !CanShowTournamentUI(machineName) && UserManager.Instance.GetExperiment ("XPromoMachine") > 0 && xpromo.Placements.ContainsKey(CrossPromotion.Placement.Machine);
	}

	#endregion

    #region Modal


    /// <summary>
    /// HOTween animates this property by its name string "ModalAlpha", so renaming it breaks
    /// ShowModalBG and HideModalBG; the setter pushes the value into ModalPrefab's sprite alpha.
    /// </summary>
    public float ModalAlpha
    {
        get { return modalAlpha; }
        set
        {
            modalAlpha = value;
            tk2dSprite modalSprite = ModalPrefab.GetComponent<tk2dSprite>();
            modalSprite.color = new Color(modalSprite.color.r, modalSprite.color.g, modalSprite.color.b, modalAlpha);
        }
    }

    /// <summary>
    /// Fades ModalPrefab in over 0.55s to the alpha read in Start. A running fade is killed and the
    /// new one starts from the current alpha; with none running, the sprite is reset to 0 first so
    /// the fade starts transparent. z is 1 normally and -380 while an AchievementInfoDialog is
    /// open.
    /// </summary>
    public void ShowModalBG()
    {
        ModalPrefab.SetActive(true);

        var z = 1f;
        if (DialogManager.GetCurrentDialogs().Exists(d => d is AchievementInfoDialog)) {
            z = -380;
        }

        ModalPrefab.transform.localPosition = new Vector3(ModalPrefab.transform.localPosition.x, ModalPrefab.transform.localPosition.y, z);

        tk2dSprite modalSprite = ModalPrefab.GetComponent<tk2dSprite>();
        if (ModalTween != null)
        {
            ModalTween.Kill();
        }
        else
        {
			modalSprite.color = new Color(modalSprite.color.r, modalSprite.color.g, modalSprite.color.b, 0);
        }
        // OnComplete clears ModalTween so the next call knows no fade is running.
        ModalTween = HOTween.To(this, 0.55f, new TweenParms().Prop("ModalAlpha", ModalBGAlpha)
                                .OnComplete(() => { ModalTween = null; }));
    }

    /// <summary>
    /// A fade already running is killed and the object deactivated at once, but a fade-out to 0 is
    /// still started, and its completion deactivates the object again and clears ModalTween. With
    /// no ModalPrefab the call does nothing.
    /// </summary>
    public void HideModalBG()
    {
        if (ModalPrefab != null)
        {
            if (ModalTween != null)
            {
				Debug.LogWarning("Called HideModalBG while it was already running; forcing it to hide!");
				ModalTween.Kill();
                ModalPrefab.SetActive(false);
            }
            ModalTween = HOTween.To(this, 0.55f, new TweenParms().Prop("ModalAlpha", 0)
                                .OnComplete(() => { ModalPrefab.SetActive(false); ModalTween = null; }));
        }
    }

    /// <summary>
    /// Shared by ShowModalBG and HideModalBG; it is non-null only while a fade is running.
    /// </summary>
    private Tweener ModalTween;
    private float modalAlpha;

    #endregion

    #region deprecated

    /// <summary>
    /// Shows the explosion for 4s; the null check covers the object being destroyed in the
    /// meantime.
    /// </summary>
    public void ShowCoinExplosion()
    {
        CoinExplosion.SetActive(true);

        Sequence seq = new Sequence();

        seq.AppendInterval(4f);
        seq.AppendCallback(() =>
        {
            if (CoinExplosion != null)
            {
                CoinExplosion.SetActive(false);
            }
        });
            
        seq.Play();
    }


    #endregion deprecated

    public void DisplayOutOfCreditsDialog (Action onPurchaseComplete = null)
	{
		// Nothing happens while DialogManager already holds an OutOfCreditsDialogV2, so repeated
		// calls queue at most one of these dialogs.
		if (!DialogManager.HasDialogQueued(typeof(OutOfCreditsDialogV2)))
		{

			var dialogName = "OutOfCreditsDialogV2";
			// The cross-promo prefab is chosen only when XPromoOOC is non-zero and the promotion
			// has an Ooc placement; either prefab is created as an OutOfCreditsDialogV2.
			if (UserManager.Instance.GetExperiment("XPromoOOC") != 0)
			{
				var xPromo = CrossPromotionManager.GetCrossPromotion();
				if (xPromo != null && xPromo.Placements.ContainsKey(global::CrossPromotion.Placement.Ooc))
				{
					dialogName = "OutOfCreditsDialogXPromo";
				}
			}

			var el = DialogManager.CreateDialog<OutOfCreditsDialogV2>(dialogName, "DialogPrefabs/");

			el.Init(onPurchaseComplete);
			DialogManager.Queue(el);
            // Besides queueing, sets DialogManager.OOC, logs purchase-protection qualification,
            // plays the voice-over and fires the out-of-credits ad hook.
            DialogManager.OOC = true;


			if (UserManager.Instance.GetExperiment ("Purchase_Protection") > 0 && PlatformConstants.PurchaseManager.IsPurchaseProtected ()) {
				StatsManager.Instance.QuickEvent ("PurchaseProtectionQualified", false);
			}

			SlotsAudioManager.Instance.PlaySound ("VO_BuyCredits");

			AdManager.Instance.TriggerAdHook("sale_out_of_credits", true);
		}
	}

	public bool TryRateAppFlow (double winMultiplier)
	{
		// Returns whether winMultiplier qualified for the rate dialog. When it does, the dialog is
		// created and queued in one call, and closing it plays the roll-up sound and refreshes the
		// credit display.
		var shouldShowRateAppDialog = RateAppDialogV2.CanShowFromMultiplier(winMultiplier);
		if (shouldShowRateAppDialog)
		{
            var dialog = DialogManager.CreateAndQueueDialog<RateAppDialogV2>("RateAppDialog_Step1");
            dialog.OnClose += () =>
            {
				SlotsAudioManager.Instance.Play((Resources.Load ("Audio/CreditsRollUp") as AudioClip), 1f, 0, -1);
				CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false, false);
            };
	}
        return shouldShowRateAppDialog;
    }

    private void RateAppFlow_OnClose()
    {
        // RateAppFlow closing counts as finishing a block only when a blocking dialog is current.
        if (HasDialogBlock())
        {
            if (OnDialogBlockComplete != null)
            {
                OnDialogBlockComplete();
            }
        }
    }

    public event System.Action OnDialogBlockComplete;

	#region Tests

	/// <summary>
	/// Compares DateTime.Now with LastCollection, so LastCollection is taken as local time. With
	/// DailyBonusMinuteDuration=60 and the last collection 90 minutes ago, 90&gt;60 gives true; at
	/// exactly 60 minutes it is still false. When a MissionAppConfig exists, any HourlyBonusSession
	/// resource also makes it true.
	/// </summary>
	public bool CanCollectDailyBonus()
	{
		Engine.User user = UserManager.Instance.User;
		if (PlatformConstants.GetConfig<MissionAppConfig>() != null)
		{
			return DateTime.Now - user.LastCollection > TimeSpan.FromMinutes(user.DailyBonusMinuteDuration)
				|| UserManager.Instance.User.GetResource("HourlyBonusSession").Count > 0;
		}
		return DateTime.Now - user.LastCollection > TimeSpan.FromMinutes(user.DailyBonusMinuteDuration);
	}

    public bool CanShowDeluxeCollectBonusBuyPage()
    {
        return UserManager.Instance.GetExperiment("DeluxeUpdatedPurchasePage") > 0;
    }

	/// <summary>
	/// Changes the passed config: it ends at y=151.1 and starts 170 higher at y=321.1 with the same
	/// x and z, so the toaster slides down into place. Duration and prefab stay as the caller set
	/// them.
	/// </summary>
	public void ShowTopToaster(Assets.SlotMachineLogic.ToasterConfig config)
	{
		if (Toaster == null || config == null)
		{
            return;
		}
		config.EndPosition = new Vector3(0, 151.1f, 297.2f);
		config.StartPosition = config.EndPosition + new Vector3(0, 170f, 0);
		Toaster.Queue(config);
	}

	/// <summary>
	/// Overrides the duration to 3s and the prefab to the sliced one; the toaster slides from
	/// y=329.1 down to 159.1, a 170-unit drop.
	/// </summary>
	public void ShowProgressiveToaster(Assets.SlotMachineLogic.ToasterConfig config)
	{
		if (Toaster == null || config == null)
		{
            return;
		}
		config.Duration = TimeSpan.FromSeconds(3);
        config.EndPosition = new Vector3(0, 159.1f, 297.2f);
        config.StartPosition = new Vector3(0, 329.1f, 297.2f);
        config.ToasterPrefabOverride = SlicedToasterPrefab;
       	
		Toaster.Queue(config);
    }

	/// <summary>
	/// Uses the same slide as the challenge toaster (329.1 down to 157) for 6s with the VIP prefab.
	/// Returns the same config object it queued, or null when there is no toaster manager or
	/// config.
	/// </summary>
	public Assets.SlotMachineLogic.ToasterConfig ShowVIPToaster(Assets.SlotMachineLogic.ToasterConfig config)
    {
        if (Toaster == null || config == null)
        {
            return null;
        }

        config.Duration = TimeSpan.FromSeconds(6);
        config.EndPosition = new Vector3(0, 157f, 297.2f);
        config.StartPosition = new Vector3(0, 329.1f, 297.2f);
        config.ToasterPrefabOverride = VIPToasterPrefab;

        Toaster.Queue(config);

        return config;
    }

    /// <summary>
    /// The ChallengesV2UI experiment is read once, when this method is called, and picks both the
    /// prefab and the init path inside OnInit. A view of an unexpected type skips init, but the
    /// analytics event is still logged with the machine name or the fallback source string.
    /// </summary>
    public void ShowChallengeToaster(Challenge challenge, double prevProgress, double currentProgress) {
        if (Toaster == null) {
            return;
        }
        bool isV2 = UserManager.Instance.GetExperiment("ChallengesV2UI") == 1;
        if (ChallengeToasterConfig != null) {
            Toaster.DismissToaster(ChallengeToasterConfig);
        }

        var config = new Assets.SlotMachineLogic.ToasterConfig()
        {
            Duration = TimeSpan.FromSeconds(6),
            EndPosition = new Vector3(0, 157f, 297.2f),
            StartPosition = new Vector3(0, 329.1f, 297.2f),
            ToasterPrefabOverride = isV2 ? (ToasterView)ChallengeToasterPrefabV2 : ChallengeToasterPrefab,
            AnimationTime = 1f,
            OnInit = toaster => {
                if (isV2) {
                    var challengeView = toaster as ChallengeToasterViewV2;
                    if (challengeView != null)
                    {
                        challengeView.InitToaster(challenge, currentProgress);
                    }
                } else {
                    var challengeView = toaster as ChallengeToasterView;
                    if (challengeView != null)
                    {
                        challengeView.InitBar(challenge, prevProgress, currentProgress);
                    }
                }

                var game = (GameLogic)FindObjectOfType(typeof(GameLogic));
                var slotName = "SentinelPlaceholder";
                if (game != null &&
                    game.CurrentSlotMachine != null &&
                    game.CurrentSlotMachine.Config != null) {
                    slotName = game.CurrentSlotMachine.Config.Name;
                }
                StatsManager.Instance.LogEvent("challengeToasterView", new Dictionary<string, object>() {
                    { "source", slotName},
                    { "challengeName", challenge.Key }
                }, false, 0L, false, 0d);
            }
        };

        Toaster.Queue(config);
        this.ChallengeToasterConfig = config;
    }

    public void HideDialogLayer()
    {
        if (DialogLayer != null) { DialogLayer.SetActive(false); }
    }

    public void ShowDialogLayer()
    {
        if (DialogLayer != null) { DialogLayer.SetActive(true); }
    }

	#endregion

	#region BetReminderDialog

    /// <summary>
    /// The mastery calls forward to the machine UI without a null check, so CurrentSlotMachineUI
    /// must exist.
    /// </summary>
    public void ShowMasteryToaster(Engine.MachineMasteryLevel masteryLevel)
	{
        CurrentSlotMachineUI.ShowMasteryToaster(masteryLevel);
    }

    public void UpdateMastery(Engine.MachineMasteryLevel masteryLevel)
    {
        CurrentSlotMachineUI.UpdateMastery(masteryLevel);
    }

    public void HideMasteryToaster()
    {
        CurrentSlotMachineUI.HideMasteryToaster(false);
	}


	#endregion

    #region machine level up dialog
    public void ShowMachineLevelUpDialog(string machineName, int machineLevel, double grantedCredits, double dailyBonusAmount)
    {
        var dialog = DialogManager.CreateDialog<MachineLevelUpDialog>("MachineLevelUpDialog", "DialogPrefabs/");
        dialog.Init(machineName, machineLevel, grantedCredits, dailyBonusAmount);
        DialogManager.Queue(dialog);
    }
    #endregion machine level up dialog


	#region PurchaseSweetener

	//Purchase Sweetener Animation
	public GameObject PurchaseSweetenerLayer;
	/// <summary>
	/// Prefab that OnPurchaseSweetener instantiates under PurchaseSweetenerLayer.
	/// </summary>
	public GameObject PurchaseSweetenerScreen;

	/// <summary>
	/// Only the latest instance is tracked; a second OnPurchaseSweetener before completion replaces
	/// it, and completion destroys whichever one is stored.
	/// </summary>
	private PurchaseSweetener PurchaseSweetenerScreenInstance;

	/// <summary>
	/// Does nothing without a prefab. Otherwise the instance is placed at local zero under the
	/// layer and handed to PurchaseSweetenerManager with OnPurchaseSweetenerComplete as its
	/// callback. The dialog layer is hidden and, if a lobby is present, its music and credit view
	/// are paused until that callback runs.
	/// </summary>
	public void  OnPurchaseSweetener(bool showStartupAnimation = false)
	{
		if(PurchaseSweetenerScreen)
		{
			GameObject r = Instantiate(PurchaseSweetenerScreen) as GameObject;
			PurchaseSweetenerScreenInstance = r.GetComponent<PurchaseSweetener>();
			PurchaseSweetenerScreenInstance.transform.parent = PurchaseSweetenerLayer.transform;
			Vector3 pos = new Vector3(0,0,0);
			PurchaseSweetenerScreenInstance.transform.localPosition = pos;
			PurchaseSweetenerManager.Instance.SetupPurchaseSweetener(PurchaseSweetenerScreenInstance,OnPurchaseSweetenerComplete,showStartupAnimation);

			HideDialogLayer();

			LobbyBaseBehaviour lobby = (LobbyBaseBehaviour)FindObjectOfType (typeof(LobbyBaseBehaviour));
			if (lobby) {
				lobby.StopMusic ();
				lobby.PauseCreditView ();
			}
		}
    }

    /// <summary>
    /// Undoes OnPurchaseSweetener: destroys the instance, shows the dialog layer, restarts lobby
    /// music and the credit view, plays both payout sounds and refreshes credits when a machine UI
    /// exists.
    /// </summary>
    void OnPurchaseSweetenerComplete()
	{
        Destroy(PurchaseSweetenerScreenInstance.gameObject);
        ShowDialogLayer();

        LobbyBaseBehaviour lobby = (LobbyBaseBehaviour)FindObjectOfType(typeof(LobbyBaseBehaviour));
        if (lobby)
        {
            lobby.StartMusic();
            lobby.StartCreditView();
        }
		SlotsAudioManager.Instance.Play((Resources.Load("Audio/CreditsRollUp") as AudioClip), 1f, 0, -1);
		SlotsAudioManager.Instance.Play((Resources.Load("Audio/PayoutSound") as AudioClip), 1f, 0, -1);

        if (CurrentSlotMachineUI)
		{
            CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, false, false);
		}
	}

	#endregion

	/// <summary>
	/// Forwards to the lobby only if one is in the scene.
	/// </summary>
	public void HideSweepstakesDoggler()
	{
		LobbyBaseBehaviour lobby = (LobbyBaseBehaviour)FindObjectOfType(typeof(LobbyBaseBehaviour));
		if (lobby)
		{
			lobby.HideSweepstakesDoggler();
		}
	}

	/// <summary>
	/// HOTween.From animates from the given x/y scale back to the current scale with EaseInBack; z
	/// is kept.
	/// </summary>
	public void ZoomScaleFrom(GameObject zoomItem, float scale, float scaleSpeed){
		if (zoomItem != null) {
			HOTween.From(zoomItem.transform, scaleSpeed, new TweenParms().Prop("localScale", new Vector3(scale, scale, zoomItem.transform.localScale.z)).Ease(EaseType.EaseInBack));
		}
	}

	/// <summary>
	/// Shrinks toward scale with EaseInBack, then applies setActive (false by default, which hides
	/// the object) and restores the original scale. With scale 0 and setActive false, the object
	/// vanishes but gets its full scale back, so the next show starts full size.
	/// </summary>
	public void ZoomScaleTo(GameObject zoomItem, float scale, float scaleSpeed, bool setActive = false){
		if (zoomItem != null) {
			Vector3 originalScale = new Vector3 (zoomItem.transform.localScale.x, zoomItem.transform.localScale.y, zoomItem.transform.localScale.z);
			Vector3 scaleDown = new Vector3 (scale, scale, zoomItem.transform.localScale.z);
			HOTween.To(zoomItem.transform, scaleSpeed, new TweenParms().Prop("localScale", scaleDown).Ease(EaseType.EaseInBack).OnComplete(()=>{
				zoomItem.SetActive(setActive);
				zoomItem.transform.localScale = originalScale;
			}));
		}
	}
}
