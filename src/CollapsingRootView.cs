/*
 * Boots a collapsing machine scene. Start takes the machine name from the scene's LoadTarget and
 * loads that machine's config, scalar and, if needed, limiter JSON from Resources. From these it
 * builds the payout scalar, the operation limiter and the CollapsingReelGame. It then sets up the
 * legacy UI, the machine UI and a fresh instance of the primary view, whose Root points back here.
 * Holding the spin button for a second turns on auto spin, which respins from the view's
 * IdleEvent. The lobby button may queue a survey dialog before loading the lobby scene.
 */
using System;
using System.Collections;
using Engine;
using Collapsing;

using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using System.Diagnostics;

public class CollapsingRootView : UnityEngine.MonoBehaviour
{
	public UILogic LegacyUI {get; private set;}
	public CollapsingMachineUI UI;

	public CollapsingReelGameView PrimaryView;
	public CollapsingGameView[] SecondaryViews;
	public MachineState MachineState { get; set; }
	
	private bool SpinReleased {get; set;}
	private bool AutoSpinEnabled {get; set;}

	private void Start()
	{
		if (PrimaryView == null)
		{
			UnityEngine.Debug.LogError("PrimaryView not set in Root View");
			return;
		}

		if (UI != null)
		{
			// The field is replaced by its instantiated clone, so every later use, including the
			// view's Root.UI, refers to the clone.
			UI = UnityEngine.Object.Instantiate(UI) as CollapsingMachineUI;
		}

		var loadTarget = UnityEngine.Object.FindObjectOfType<LoadTarget>();
		
        string machineName = loadTarget.MachineName;

		var configFile = UnityEngine.Resources.Load<UnityEngine.TextAsset>(String.Format("{0}.json", machineName));
		// Auto type-name handling lets the machine config carry type names for polymorphic
		// members, and enums are read as strings. The scalar and limiter files are read with
		// default settings.
		var settings = new JsonSerializerSettings() { TypeNameHandling = TypeNameHandling.Auto };
		settings.Converters.Add(new Newtonsoft.Json.Converters.StringEnumConverter());
        CollapsingReelConfig config = Newtonsoft.Json.JsonConvert.DeserializeObject<CollapsingReelConfig>(configFile.text, settings);

        // SCALAR FILE
		var scalarFile = UnityEngine.Resources.Load<UnityEngine.TextAsset>(String.Format("{0}_scalar.json", machineName));
        var scalarConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<PayPerSymbolConfig>(scalarFile.text);
        IPayoutScalar payoutScalar = null;
        // Every scalar type is built from the same PayPerSymbolConfig. CollapsingReelGameView.Init
        // repeats this name check to configure its panel.
        if (config.PayoutScalarClass != null) {
            if (config.PayoutScalarClass == "PayPerCollapseSymbolPayoutScalar") {
                payoutScalar = new PayPerCollapseSymbolPayoutScalar(scalarConfig);
            }
            else if (config.PayoutScalarClass == "ScalePerSymbolScalar") {
                payoutScalar = new ScalePerSymbolScalar(scalarConfig);
            }
            else {
                throw new Exception("Payout scalar class not found! : " + config.PayoutScalarClass);
            }
        }
        else {
            payoutScalar = new PayPerSymbolPayoutScalar(scalarConfig);
        }

        IGridOperationLimiter limiter = null;
        // A null or unrecognised limiter class falls back to UpToMaxOperationLimiter(8). Only the
        // weighted table limiter reads an extra "_limiter" file.
        if (config.OperationLimiterClass == null) {
        	limiter = new UpToMaxOperationLimiter(8);
        } else if (config.OperationLimiterClass == "WeightedTableOperationLimiter") {
			var limiterFile = UnityEngine.Resources.Load<UnityEngine.TextAsset>(String.Format("{0}_limiter.json", machineName));
			var limiterFileJson = JsonConvert.DeserializeObject<WeightedTableOperationLimiterConfig>(limiterFile.text);
        	limiter = new WeightedTableOperationLimiter(limiterFileJson);
        } else {
        	limiter = new UpToMaxOperationLimiter(8);
        }

        CollapsingReelGame reelGame = new CollapsingReelGame(config, payoutScalar, limiter);

		MachineState = new MachineState();
		InitLegacyUI();
		InitUI(reelGame);
		
		PrimaryView = UnityEngine.Object.Instantiate(PrimaryView) as CollapsingReelGameView;
		PrimaryView.transform.parent = transform;
		// Root must be set before Init, because Init reads Root.UI and later spins read
		// Root.MachineState.
		PrimaryView.Root = this;
		PrimaryView.Init(reelGame);
		PrimaryView.IdleEvent = OnMachineIdle;
	}

	
	private void OnMachineIdle()
	{
		if (AutoSpinEnabled)
		{
			StartCoroutine(TryAutoRespin(1.0f));
		}
	}
	
	private IEnumerator TryAutoRespin(float delay)
	{
		yield return new UnityEngine.WaitForSeconds(delay);
		// Checked again after the delay, so pressing the button during the wait cancels the
		// respin.
		if (AutoSpinEnabled)
		{
			PrimaryView.NotifySpinClick();
		}
	}
	
	private void InitLegacyUI()
	{
		LegacyUI = UnityEngine.Object.FindObjectOfType<UILogic>() as UILogic;
		LegacyUI.Camera.gameObject.SetActive(true);
		LegacyUI.Camera.clearFlags = UnityEngine.CameraClearFlags.Depth; //Don't clear the color so machine is visible.
		LegacyUI.TournamentWindow.gameObject.SetActive(false);
	}
	
	private void InitUI(CollapsingReelGame reelGame)
	{
		if (UI == null)
		{
			return;
		}

		if (UI.SpinButton != null)
		{
			UI.SpinButton.OnClick += SpinButton_OnClick;
			UI.SpinButton.OnDown += SpinButton_OnDown;
		}
		if (UI.LobbyButton != null)
		{
			UI.LobbyButton.OnClick += LobbyButton_OnClick;
		}
		
		var user = UserManager.Instance.User;
		
		if (UI.CreditCounter != null)
		{
			UI.CreditCounter.SetAmount(user.Credits);
		}
		if (UI.WinCounter != null)
		{
			UI.WinCounter.SetAmount(0);
		}

		if (UI.LevelBar != null)
		{
			UI.LevelBar.ListenForChanges(user);
		}
		
		if (UI.BetView != null)
		{
			// The bet list depends on the user's level at the time the UI is set up.
			var bets = ConfigManager.Instance.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum);
			UI.BetView.Init(bets, 0);
		}
	}
	
	/// <summary>
	/// A press always stops auto spin and restores the white tint, then starts timing the hold.
	/// </summary>
	private void SpinButton_OnDown()
	{
		AutoSpinEnabled = false;
		TintSpinButton(new UnityEngine.Color(1, 1, 1, 1));
		SpinReleased = false;
		StartCoroutine(CheckForAutoSpin());
	}
	
	/// <summary>
	/// Polls once per frame against a Stopwatch, so the 1000 ms is real time. A release before then
	/// ends the check without enabling auto spin; holding through it enables auto spin and tints
	/// the button blue.
	/// </summary>
	private IEnumerator CheckForAutoSpin()
	{
		long milliseconds = 1000;
		Stopwatch timer = new Stopwatch();
		timer.Start();
		while(timer.ElapsedMilliseconds < milliseconds)
		{
			if (SpinReleased)
			{
				yield break;
			}
			yield return null;
		}
		timer.Stop();
		
		AutoSpinEnabled = true;
		TintSpinButton(new UnityEngine.Color(0, 0.5f, 1, 1));
	}

	/// <summary>
	/// A release also spins once. If auto spin was switched on during the hold, later spins follow
	/// from OnMachineIdle.
	/// </summary>
	private void SpinButton_OnClick()
	{
		SpinReleased = true;
		PrimaryView.NotifySpinClick();
	}
	
	private void TintSpinButton(UnityEngine.Color color)
	{
		var spriteIdle = UI.SpinButton.GetComponent<tk2dSlicedSprite>();
		if (spriteIdle != null)
		{
			spriteIdle.color = color;
		}
	}

	private void LobbyButton_OnClick()
	{
		GoToLobby();
	}

	private void GoToLobby()
	{
		ShowNPSSurvey();
		UnityEngine.SceneManagement.SceneManager.LoadScene("LobbyLoader");
	}

	/// <summary>
	/// The survey appears only after more than 100 spins on this machine, with no rating recorded
	/// and a long enough gap since the last dismissal. "now" counts seconds from DateTime.MinValue,
	/// so the stored dismissal time must use the same base. For example, 150 spins, unrated,
	/// dismissed 345600 seconds ago shows the dialog.
	/// </summary>
	private void ShowNPSSurvey()
	{
		var user = UserManager.Instance.User;
		var config = PrimaryView.ReelGame.Config;
		var spinCount = user.GetResource(config.Name + "_SpinCount").Count;
		int rated = (int)user.GetResource(config.Name + "_NPSRated").Count;
		double lastDismissed = user.GetResource("NPSDismissedTime").Count;
		double now = DateTime.UtcNow.Subtract(DateTime.MinValue).TotalSeconds;
		double secondsSinceLastDismissed = now - lastDismissed;
		
		bool showSurvey = spinCount > 100 && rated == 0 && secondsSinceLastDismissed > 259200; // 3 days

		if (showSurvey) {
			var ui = LegacyUI;
			if (ui != null) {
				var dialog = ui.DialogManager.CreateDialog<NPSDialog>("NPSDialog", "DialogPrefabs/");
				dialog.Init(config.Name, spinCount);
				ui.DialogManager.Queue(dialog, false);
			} else {
				UnityEngine.Debug.LogError("Unable to open NPSDialog. UILogic not found");
			}
		}
	}
}
