/*
 * Runs one slot machine scene as a Unity component. Start reads the engine configs from text
 * assets and applies bet overrides and an experiment variant. It then builds the SlotLogic and the
 * primary and secondary machine views, and lays out and wires the UI. Player input arrives through
 * UILogic events that route to the spin and bet handlers. OnSpin asks SlotLogic for a result,
 * picks the view that plays it and stores it in LastSpinResult; later spins, skips and bet checks
 * read that to find the machine that last spun. Each view's OnIdle event calls OnMachineIdle,
 * which saves the user and, while AutoSpinning is set, schedules the next spin, so auto spin runs
 * as a loop through the view; music is handled by coroutines that crossfade CurrentMusic to a new
 * source and dim it after idle time.
 */
using Collapsing;
using Engine;
using Engine.Config;
using Holoville.HOTween;
using RTTournaments;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class SimpleMachineRoot : MonoBehaviour
{
  /// <summary>
  /// Created in Start from AudioReferences when set, otherwise by machine name; OnSpin stops it
  /// before skipping a view that is still animating.
  /// </summary>
  public SimpleSound Sound { get; protected set; }

  /// <summary>
  /// Read only when SingleLineConfigAsset is null; Start parses it into a plain SlotConfig for the
  /// primary machine.
  /// </summary>
  public UnityEngine.TextAsset PhysicalConfigAsset;
  /// <summary>
  /// When set, it takes precedence over PhysicalConfigAsset and is parsed as a SingleLineSlotConfig
  /// with AllowDuplicateResultsForLosses turned on.
  /// </summary>
  public UnityEngine.TextAsset SingleLineConfigAsset;

  // Machine's UI
  public BaseMachineSpecificUI UIPrefab;
  /// <summary>
  /// When set, InitUI hands it and BottomUIText to the machine UI through the virtual
  /// SetBottomUIOverride.
  /// </summary>
  public BaseBottomUI BottomUIOverride;
  public string BottomUIText;

  /// <summary>
  /// Passed to IndividualMachineInfoDialog when UseAutoInfoPaylines is false.
  /// </summary>
  public UnityEngine.GameObject InfoAndPaylinesPrefab;

  // Used to override specific machine variants MachineAudioReferences.
  // This allows us to load machine sounds into each experiment without needing putting them all into the inspector.
  public AudioClipReferences AudioReferences;

  // Used to override specific machine variants MachinePrefabReferences. 
  // This allows us to load machine prefabs into each experiment without needing putting them all into the inspector.
  public PrefabReferences PrefabReferences;

  // Primary Machine
  public SimpleMachineView MainMachineView;

  // Pause time
  public float AdditionalWinPauseTime;

  // Classes
  [Serializable]
  public class SecondaryMachine
  {
    /// <summary>
    /// Only used in Start's error messages, appended to MachineName to name the config that lacks a
    /// view or the view that lacks a config.
    /// </summary>
    public string ConfigSuffix;
    /// <summary>
    /// Inited with its engine machine in Start and then deactivated; GetMachineViewForMachine finds
    /// it by matching bet resource names.
    /// </summary>
    public SimpleMachineFeature View;
    /// <summary>
    /// A secondary machine whose asset is null, or whose config type the engine cannot build, is
    /// dropped from SecondaryMachines in Start.
    /// </summary>
    public UnityEngine.TextAsset ConfigAsset;

    public List<GenericFeatureSetupScript> MachineFeatures;
    /// <summary>
    /// Set in Start. The configs are passed to SlotLogic in list order, and Start pairs
    /// Logic.SecondaryMachines[i] with SecondaryMachines[i] by index.
    /// </summary>
    public MachineConfig Config { get; set; }
  }

  // Secondary Machines
  public List<SecondaryMachine> SecondaryMachines;

  // Transitions Machines
  public SimpleTransition[] Transitions;

  [Serializable]
  public class WinAnimation
  {
    public GameObject Prefab;
    public float Duration;
  }

  // BigWin
  public WinAnimation BigWinAnimation;

  // MegaWin
  public WinAnimation MegaWinAnimation;

  // UltraWin
  public WinAnimation UltraWinAnimation;

  // BonusWin
  public WinAnimation BonusWinAnimation;

  // MiniJackpot
  public WinAnimation MiniJackpotWinAnimation;

  // MajorJackpot
  public WinAnimation MajorJackpotWinAnimation;

  // GrandJackpot
  public WinAnimation GrandJackpotWinAnimation;

  // Sound
  public UnityEngine.AudioSource AudioSource;

  /// <summary>
  /// When non-empty, OnSpin uses it as the spin button state in place of autospin or default, but
  /// only when the previous machine is a free-spin machine. The label text is that machine's
  /// remaining bet resource count.
  /// </summary>
  public string ButtonStateOverride { get; set; }
  public Color? AnticipationColorOverride { get; set; }

  /// <summary>
  /// Played once in Start on its own source, outside the music crossfade, and routed to
  /// IntroStingerMixerGroup when one is set.
  /// </summary>
  public UnityEngine.AudioClip IntroStinger;
  public AudioMixerGroup IntroStingerMixerGroup;

  // Scale
  public List<UnityEngine.GameObject> ObjectsToScale;

  public bool DisableDefaultAnticipationSound;

  /// <summary>
  /// Guards ApplyUISpecificScales so the machine-specific offset is added at most once. Both the
  /// tournament and the challenge layout paths may call it, and the position change is additive.
  /// </summary>
  private bool UIScaled = false;

  /// <summary>
  /// Lerp endpoints for AdjustUIForTournaments: each value is picked between its 4:3 and 16:9 entry
  /// by screen aspect. The same object is also handed to the machine UI when it supplies its own
  /// position and scale.
  /// </summary>
  [Serializable]
  public class ScaleOptions
  {
    public float FourByThreeXOffsetNoTournaments = 0.0f;
    public float SixteenByNineXOffsetNoTournaments = 0.0f;
    public float FourByThreeNoTournaments = 1.0f;
    public float FourByThreeNoTournamentsY = 1.0f;
    public float FourByThreeTournaments = 0.8f;
    public float FourByThreeTournamentsY = 0.8f;

    public float SixteenByNineNoTournaments = 1.0f;
    public float SixteenByNineNoTournamentsY = 1.0f;
    public float SixteenByNineTournaments = 0.8f;
    public float SixteenByNineTournamentsY = 0.8f;

    public float FourByThreeXOffsetTournaments = 0.8f;
    public float FourByThreeYOffsetTournaments = 0.8f;
    public float FourByThreeYOffsetNoTournaments = -4.8f;

    public float SixteenByNineXOffsetTournaments = 0.8f;
    public float SixteenByNineYOffsetTournaments = 0.8f;
    public float SixteenByNineYOffsetNoTournaments = -4.8f;
  }
  public ScaleOptions Scales;

  /// <summary>
  /// Installed as the audio manager's override mixer in Start and removed again in GoToLobby.
  /// </summary>
  public AudioMixer MachineAudioMixer;

  // Logic
  public SlotLogic Logic { get; set; }
  /// <summary>
  /// Found in the scene in Start; when none exists Start returns early and Logic stays unset.
  /// DestroyUI clears it.
  /// </summary>
  public UILogic UI { get; protected set; }
  protected User User { get; set; }

  // State
  private bool m_isAdjustedForChallenges = true;
  /// <summary>
  /// Null until the first spin. PreviousMachine is the machine that spun; OnSpin sets CurrentView
  /// and may rewrite ChangedMachine after the engine returns.
  /// </summary>
  public FeatureActionResult LastSpinResult { get; protected set; }
  /// <summary>
  /// Zero only before the first spin; OnSpin uses that to start the post-first-spin music and the
  /// idle fade loop once per session.
  /// </summary>
  public int SpinCount = 0;

  // Tournament
  protected YoloTournamentWindow tournamentWindow { get; set; }

  /// <summary>
  /// Checked each FixedUpdate to decide whether the progressive jackpot UI is refreshed.
  /// </summary>
  public bool IsProgressive { get; private set; }

  /// <summary>
  /// True between a spin press and its release; together with LastSpinClick it decides whether a
  /// press has become a hold that starts auto spin.
  /// </summary>
  private bool SpinDown { get; set; }
  private int BetSoundIndex { get; set; }

  public bool AutoSpinning { get; protected set; }
  /// <summary>
  /// Set through the UI's autospin toggle; while it is true, a spin press on the primary machine
  /// does not stop auto spin.
  /// </summary>
  private bool ForceAutoSpinning { get; set; }

  private float LastSpinClick { get; set; }

  /// <summary>
  /// Taken from the scene's LoadTarget rather than from the config. It is used for session resource
  /// names and progressive lookups, while GetMachineName reads the config name.
  /// </summary>
  public string MachineName { get; private set; }

  // Music Constants
  private const float IDLE_MUSIC_FADE_TIME = 6.0f;
  private const float MUSIC_FADE_TIME = 4.0f;

  // Music
  private AudioSource CurrentMusic { get; set; }
  /// <summary>
  /// Holds the incoming source while a crossfade runs; DoCrossfade moves it into CurrentMusic and
  /// clears this field when it finishes.
  /// </summary>
  private AudioSource NextMusic { get; set; }
  /// <summary>
  /// Set for the whole DoCrossfade run. CrossfadeTo ignores requests while it is set, so a track
  /// requested mid-fade is dropped, not queued.
  /// </summary>
  private bool IsCrossfading { get; set; }

  // Auto Info Paylines
  public bool UseAutoInfoPaylines = false;
  /// <summary>
  /// Passed with InfoDialogSymbolArtSet to AutoInfoPaylinesDialog when UseAutoInfoPaylines is set.
  /// </summary>
  public GameObject FeatureTabPrefab;
  public tk2dSpriteCollectionData InfoDialogSymbolArtSet;

  // Feature View
  private SimpleMachineFeature CurrentFeatureView { get; set; }

  // Single / Multiple bets
  private string RecentBetButtonPressed { get; set; }

  // Adjust Scale of UI Based on Camera Perspectiveness
  public tk2dCamera PerspectiveCamera;
  /// <summary>
  /// Camera z shift per unit of lost scale. AdjustUIForTournaments moves PerspectiveCamera by
  /// CameraPositionDelta * (1 - scale), so a delta of 10 with a scale of 0.9 moves it by 1.
  /// </summary>
  public float CameraPositionDelta;

  // Music Variables
  private float IdleElapsedTime { get; set; }

  // Spin Data
  private bool UserTriggeredAutoSpin { get; set; }

  // Fade Music
  public bool EnableMusicFade { get; set; }

  // Cross Feature State
  public Engine.CrossFeatureStateContainer CFStateContainer { get; set; }

  /// <summary>
  /// Hides each transition object at Awake, before any Start runs, so none is visible until a spin
  /// asks for it through FindTransition.
  /// </summary>
  private void Awake()
  {
    // Turn off all transitions until they are needed
    if (Transitions != null)
    {
      foreach (SimpleTransition transition in Transitions)
      {
        transition.gameObject.SetActive(false);
      }
    }
  }

  public virtual void Start()
  {
    // The override mixer is installed before anything plays, so the music and the stinger created
    // below route through it.
    if (MachineAudioMixer != null)
    {
      SlotsAudioManager.Instance.SetOverrideMixer(MachineAudioMixer);
    }

    StatsManager.Instance.QuickEvent("Machine_Started");
    // Find UI
    UI = FindObjectOfType<UILogic>();
    if (UI == null)
    {
      // If we failed to find the UI then just abort
      return;
    }

    // Get load target
    LoadTarget target = FindObjectOfType<LoadTarget>();
    if (target == null)
    {
      Debug.LogError("Failed to find LoadTarget in SimpleMachineRoot");
      return;
    }

    // Reset the energy cost
    MissionUtil.ResetCurrentEnergyCost();

    // Each machine session gets a fresh cross-feature state container; ReturningToPrimary resets
    // it.
    CFStateContainer = new Engine.CrossFeatureStateContainer();

    // Setup info
    MachineName = target.MachineName;
    User = UserManager.Instance.User;

    // A machine-specific reference list takes precedence over the lookup by machine name.
    if (AudioReferences != null)
    {
      Sound = new SimpleSound(AudioReferences.ToLookupMap());
    }
    else
    {
      Sound = new SimpleSound(MachineName);
    }

    // Turn off transition simulators if any...
    foreach (SimpleTransition transition in Transitions)
    {
      if (transition.gameObject.activeInHierarchy)
      {
        transition.gameObject.SetActive(false);
      }
    }

    // Initialize the primary machine
    TextAsset physicalConfigAsset = PhysicalConfigAsset;
    TextAsset singleLineConfigAsset = SingleLineConfigAsset;

    Engine.SlotConfig mainConfig;
    // The single-line config wins when both assets are set. Each memory stream is disposed as soon
    // as its config constructor returns.
    if (singleLineConfigAsset != null)
    {
      using (MemoryStream memStream = new MemoryStream(singleLineConfigAsset.bytes))
      {
        Engine.SingleLineSlotConfig singleLineConfig = new Engine.SingleLineSlotConfig(memStream);
        singleLineConfig.AllowDuplicateResultsForLosses = true;
        mainConfig = singleLineConfig;
      }
    }
    else
    {
      using (var stream = new MemoryStream(physicalConfigAsset.bytes))
      {
        mainConfig = new Engine.SlotConfig(stream);
      }
    }
    // Apply machine-specific bet overrides from ConfigManager before creating SlotLogic
    // This ensures AdjustBet() validates against machine-specific bets, not level-default bets
    if (ConfigManager.Instance.MachineBets != null)
    {
      Engine.Config.MachineBet machineBetConfig = 
        ConfigManager.Instance.MachineBets.FirstOrDefault(m => m.Names.Contains(mainConfig.Name));
      // Falls back to the entry named Default both when no entry lists this config name and when
      // the matching entry has no Bets.
      if (machineBetConfig == null || machineBetConfig.Bets == null)
      {
        machineBetConfig = ConfigManager.Instance.MachineBets.FirstOrDefault(m => m.Names.Contains("Default"));
      }
      // Applied before the mission override below, so an active mission's bets replace these.
      mainConfig.OverrideBets(machineBetConfig.Bets);
    }

    // Handle Experiments
    int variant = 0;
    // Only configs with more than one variant join an experiment; otherwise variant 0 is used for
    // the primary config and each plain secondary config.
    if (mainConfig.MachineVariants > 1)
    {
      UserManager userManager = UserManager.Instance;
      string experimentName = Util.GetMachineExperimentName(mainConfig.Name);

      // On the first visit, this registers a Split experiment whose Value is the variant count;
      // GetExperiment then returns the variant assigned to this user.
      if (!userManager.HasExperiment(experimentName))
      {
        userManager.SetExperimentValues(new List<ExperimentData>(new ExperimentData[] {
          new ExperimentData()
          {
            Name = experimentName,
            Type = "Split",
            Value = mainConfig.MachineVariants,
          }
        }));
      }

      variant = userManager.GetExperiment(experimentName);
    }

    // Handle any mission-specific bet overrides
    if (MissionManager.Instance.ActiveMission != null)
    {
      mainConfig.OverrideBets(MissionManager.Instance.ActiveMission.Bets);
    }

    // Runs after both bet overrides, so it sees the final bet list.
    Util.SetupMachineExperiment(mainConfig, variant);

    // Filter out secondary machines without configs
    List<SecondaryMachine> validSecondaryMachines = new List<SecondaryMachine>();

    // Initialize the secondary machines
    foreach (SecondaryMachine machine in SecondaryMachines)
    {
      // Try to load a secondary machine config
      TextAsset secondaryConfigAsset = machine.ConfigAsset;
      if (secondaryConfigAsset != null)
      {
        using (var stream = new MemoryStream(secondaryConfigAsset.bytes))
        {
          // Determine what type of feature machine this config is for.
          string type = Engine.MachineConfig.PeekType(stream);
          // Rewinds after PeekType so whichever constructor is chosen reads the stream from its
          // start.
          stream.Position = 0;

          // If we did not our type specified then assume its a physical reel one
          if (string.IsNullOrEmpty(type))
          {
            machine.Config = new Engine.SlotConfig(stream);

            // Override bets with experiment variant
            Util.SetupMachineExperiment(machine.Config as Engine.SlotConfig, variant);
          }
          else
          {
            // Configs with a non-empty type are built by the engine factory. A null result is
            // logged and leaves Config unset, which drops the machine from the list below.
            var extensionConfig = Engine.MachineConfig.CreateBonusConfigBasedOnType(type, stream);
            if (extensionConfig != null)
              machine.Config = extensionConfig;
            else
              Debug.LogError("Unknown machine config type: " + type);
          }

          if (machine.Config != null)
          {
            validSecondaryMachines.Add(machine);
          }
        }
      }
    }

    // Remove secondary machines without configs
    SecondaryMachines = validSecondaryMachines;

    // Assemble the logic layer
    Logic = new SlotLogic(this, mainConfig, SecondaryMachines.Select(m => m.Config).ToList());

    // Assemble the view layer
    MainMachineView.Init(Logic.PrimaryMachine, this);
    // On a fresh root CurrentMusic is still null, so this 2-second crossfade only raises the new
    // source from 0 to 1.
    if (MainMachineView.Music != null)
    {
      AudioSource newSource = null;
      if (MainMachineView.LoopMusic)
      {
        newSource = SlotsAudioManager.Instance.Loop(MainMachineView.Music, 0.0f);
      }
      else
      {
        newSource = SlotsAudioManager.Instance.PlayNewSource(MainMachineView.Music);
      }

      if (MainMachineView.MusicMixerGroup != null)
      {
        newSource.outputAudioMixerGroup = MainMachineView.MusicMixerGroup;
      }

      CrossfadeTo(newSource, 2.0f);
    }

    if (IntroStinger != null)
    {
      AudioSource introSource = SlotsAudioManager.Instance.PlayNewSource(IntroStinger);
      if (IntroStingerMixerGroup != null)
      {
        introSource.outputAudioMixerGroup = IntroStingerMixerGroup;
      }
    }

    // Both lists come from the same filtered set, so index i pairs a view with its engine machine.
    // A null machine or a missing view is logged and left uninitialised.
    for (int i = 0; i < SecondaryMachines.Count; ++i)
    {
      SecondaryMachine machineRefSet = SecondaryMachines[i];
      Engine.ISlotMachine machine = Logic.SecondaryMachines[i];

      if (machineRefSet.View != null && machine == null)
      {
        Debug.LogError(string.Format("Machine View exists but there is no config file named {0}", this.MachineName + machineRefSet.ConfigSuffix));
      }
      else if (machine != null && machineRefSet.View == null)
      {
        Debug.LogError(string.Format("Machine config named {0} exists but no view was set", this.MachineName + machineRefSet.ConfigSuffix));
      }
      else if (machine != null && machineRefSet.View != null)
      {
        machineRefSet.View.Init(machine, this);
        machineRefSet.View.gameObject.SetActive(false);
      }
    }

    // The layout shifts in AdjustUIForTournaments are added to the current transforms, so this
    // runs once per scene, here in Start.
    AdjustUIForTournaments();

    // Assemble the UI layer
    InitUI();

    StatsManager.Instance.QuickEvent("Machine_StartComplete");

    UpdateMachineDailyChallengeGUI();

    // If needed, try connecting
    if (RTTournamentManager.Instance != null && RTTournamentManager.Instance.CanConnect(UserManager.Instance))
    {
      RTTournamentManager.Instance.Connect();
    }

    PersistedLogicManager.Instance.SetLoadingMusicOutputGroup();
    PersistedLogicManager.Instance.SetAmbienceMusicOutputGroup();

    MainMachineView.ChangeSnapshot();

    // Subscribe for a callback
    Initialized = true;
    // Queued subscribers are called once and then cleared. Initialized is already true, so any
    // later SubscribeToInit call runs its callback immediately.
    if (InitCallback != null)
    {
      InitCallback();
      InitCallback = null;
    }

    // An active bonus-machine event for this config name adds its UI now that the root is fully
    // set up.
    var bonus = GameEventManager.Instance.GetActiveBonusMachineEvent(MainMachineView.Machine.Config.Name);
    if (bonus != null)
      bonus.InitUI(this);

    // Some machines require us to reference the currently active SimpleMachineRoot so we need to move calls to post initialization of machine view after we have our root
    MainMachineView.PostRootInit();
    // Secondary views get PostRootInit with the same index pairing, and only when both the engine
    // machine and the view exist.
    for (int i = 0; i < SecondaryMachines.Count; ++i)
    {
      SecondaryMachine machineRefSet = SecondaryMachines[i];
      Engine.ISlotMachine machine = Logic.SecondaryMachines[i];
      if (machine != null && machineRefSet.View != null)
      {
        machineRefSet.View.PostRootInit();
      }
    }
  }

  private event Action InitCallback;
  private bool Initialized { get; set; }

  /// <summary>
  /// Lets other components wait for Start: before setup finishes the callback is queued on
  /// InitCallback, and after it the callback runs at once on the caller's stack.
  /// </summary>
  public void SubscribeToInit(Action callback)
  {
    if (Initialized)
    {
      callback();
      return;
    }

    InitCallback += callback;
  }

  /// <summary>
  /// Reads the user's turbo flag, which TryAutoSpin also uses to shorten the pause between auto
  /// spins.
  /// </summary>
  public bool IsTurboModeEnabled()
  {
    return UserManager.Instance.User.TurboSpin;
  }

  /// <summary>
  /// Hooked to the UI's set-autospin event. ForceAutoSpinning stops UISpin_Down from cancelling
  /// auto spin on the primary machine, and OnMachineIdle keeps spinning while AutoSpinning stays
  /// true.
  /// </summary>
  public void EnableForceAutospin()
  {
    if (this.UI != null && this.UI.CurrentSlotMachineUI != null)
      this.UI.CurrentSlotMachineUI.SetSpinButtonState("autospin");
    AutoSpinning = true;
    ForceAutoSpinning = true;
  }

  /// <summary>
  /// Clears only the force flag; auto spin keeps going until StopAutospin runs or the next spin
  /// press on the primary machine.
  /// </summary>
  public void DisableForceAutospin()
  {
    ForceAutoSpinning = false;
  }

  /// <summary>
  /// Starts auto spin without the force flag, so the next spin press on the primary machine stops
  /// it.
  /// </summary>
  public void StartAutospin()
  {
    AutoSpinning = true;
    ForceAutoSpinning = false;
  }

  /// <summary>
  /// Resets the spin button art; the running loop ends at its next AutoSpinning check in
  /// OnMachineIdle or TryAutoSpin.
  /// </summary>
  public void StopAutospin()
  {
    if (this.UI != null && this.UI.CurrentSlotMachineUI != null)
      this.UI.CurrentSlotMachineUI.SetSpinButtonState("default");
    AutoSpinning = false;
  }

  /// <summary>
  /// Runs only when the DailyChallenges experiment value is 1 and the machine UI is the classic
  /// type.
  /// </summary>
  private void UpdateMachineDailyChallengeGUI()
  {
    // Machine Specific Daily Challenge GUI Update
    if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
    {
      // Get reference to ClassicMachineSpecificUI
      ClassicMachineSpecificUI currentMachine = UI.CurrentSlotMachineUI as ClassicMachineSpecificUI;
      if (currentMachine != null)
      {
        // Update Daily Challenge Gui.
        currentMachine.UpdateDailyChallenges();
      }
    }
  }

  /// <summary>
  /// Needs UI.CurrentSlotMachineUI, so it runs from InitUI after InitMachineUI has built the
  /// machine UI.
  /// </summary>
  private void SetupProgressiveJackpots()
  {
    IsProgressive = GameLogic.IsMachineProgressive(MachineName);
    UI.CurrentSlotMachineUI.InitProgressives(MachineName);
  }

  /// <summary>
  /// Tears down in order. Handlers and the tournament window go first, then all HOTween tweens and
  /// each active HOTweenComponent found, then coroutines on this object and on UnityRunner, which
  /// also hosts FadeToLobby. Last comes the latest SlotLoader's cleanup.
  /// </summary>
  private void OnDestroy()
  {
    DestroyUI();

    HOTween.Kill();
    this.StopAllCoroutines();
    UnityRunner.Instance.StopAllCoroutines();

    var hotweenComponents = FindObjectsOfType<HOTweenComponent>();
    foreach (var comp in hotweenComponents)
    {
      Destroy(comp);
    }

    if (SlotLoader.LatestLoader != null)
    {
      SlotLoader.LatestLoader.Cleanup();

      SlotLoader.LatestLoader = null;
      SlotLoader.LatestMachine = null;
    }
  }

  /// <summary>
  /// Returns the config name, which can differ from MachineName taken from LoadTarget.
  /// </summary>
  public string GetMachineName()
  {
    return Logic.PrimaryMachine.Config.Name;
  }

  /// <summary>
  /// Case-insensitive: both the request and each transition's name are lowercased, so "BonusIn"
  /// matches "bonusin". Returns null when nothing matches and logs only when warnIfMissing is true.
  /// </summary>
  public SimpleTransition FindTransition(string transitionName, bool warnIfMissing = true)
  {
    transitionName = transitionName.ToLower();
    SimpleTransition transition = Transitions.FirstOrDefault(t => t.GetName().ToLower() == transitionName);
    if (transition == null && warnIfMissing)
    {
      Debug.LogError("Failed to find transition: " + transitionName);
    }

    return transition;
  }

  /// <summary>
  /// Either applies the machine UI's own scale once, or picks a layout by whether any tournament or
  /// cross-promo panel can show. With none showing, only a perspective camera is pulled back;
  /// otherwise the machine view and ObjectsToScale are shrunk and shifted right.
  /// </summary>
  private void AdjustUIForTournaments()
  {
    if (UI.CurrentSlotMachineUI != null && UI.CurrentSlotMachineUI.HasSpecificMachineScale() == true)
    {
      ApplyUISpecificScales(Scales);
    }
    else
    {
      Vector3 spinButtonOffset;

      // t = (aspect - 4/3) / (16/9 - 4/3), so a 16:10 screen gives (1.6 - 1.333) / 0.444 = 0.6.
      // Endpoints of 0.9 at 4:3 and 1.0 at 16:9 then yield 0.96. Mathf.Lerp clamps t to 0..1, so
      // screens outside that range use the end values.
      float fourByThree = 4.0f / 3.0f;
      float sixteenByNine = 16.0f / 9.0f;
      float gap = sixteenByNine - fourByThree;
      float aspect = (float)Screen.width / (float)Screen.height;

      // Adjust Scale, Position, Angle based on Aspect

      if ((!UILogic.CanShowTournamentUI(Logic.PrimaryMachine.Config.Name) && !RTTournamentManager.Instance.CanShow(UserManager.Instance) && !UILogic.CanShowCrossPromoUI(Logic.PrimaryMachine.Config.Name)))
      {     // tournamentActive == false
        if (PerspectiveCamera != null)
        {
          var value = Mathf.Lerp(Scales.FourByThreeNoTournaments, Scales.SixteenByNineNoTournaments, (aspect - fourByThree) / gap);

          // Compensate for the rescaled UI by moving the camera
          // NOTE: we only want this change for the cameras that are PERSPECTIVE, not orthographic!
          var newCameraDelta = CameraPositionDelta * (1 - value);
          // With CameraPositionDelta 10 and a scale of 0.96, the camera moves 0.4 along local z; a
          // scale of 1 leaves it where it is.
          PerspectiveCamera.transform.localPosition += new Vector3(0, 0, newCameraDelta);
        }
      }
      else
      {
        // Scale UI Widgets
        var tournamentScale = Mathf.Lerp(Scales.FourByThreeTournaments, Scales.SixteenByNineTournaments, (aspect - fourByThree) / gap);
        var tournamentScaleY = Mathf.Lerp(Scales.FourByThreeTournamentsY, Scales.SixteenByNineTournamentsY, (aspect - fourByThree) / gap);

        // Z takes the X scale, so depth follows the horizontal shrink.
        var scale = new Vector3(tournamentScale, tournamentScaleY, tournamentScale);

        // Offset Positions
        if ((float)Screen.width / (float)Screen.height < 1.4f)
        {
          // Screens narrower than 1.4:1, such as 4:3 at 1.33, get the larger 5.1 shift; 16:9 at
          // 1.78 gets 4.35.
          spinButtonOffset = new Vector3(5.1f, 0);
        }
        else
        {
          spinButtonOffset = new Vector3(4.35f, 0);
        }

        // The offset is added, not assigned, so repeating this method would stack the shift.
        MainMachineView.gameObject.transform.localPosition += spinButtonOffset;

        // Set All Scaled Objects
        MainMachineView.gameObject.transform.localScale = scale;

        // Set other objects to be scaled
        foreach (var obj in ObjectsToScale)
        {
          obj.transform.localScale = scale;
          obj.transform.localPosition += spinButtonOffset;
        }
      }
    }
  }

  /// <summary>
  /// Moves the machine view and ObjectsToScale up 1.5 when challenges turn on and down 1.5 when
  /// they turn off. m_isAdjustedForChallenges keeps repeat calls from stacking. A nonzero
  /// OverrideChallengeUIShift experiment forces the inactive state.
  /// </summary>
  public void AdjustUIForChallenges(bool isChallengesActive)
  {
    isChallengesActive = isChallengesActive && UserManager.Instance.GetExperiment("OverrideChallengeUIShift") == 0;

    // Check if machine specific scale is handled
    if (UI.CurrentSlotMachineUI != null && UI.CurrentSlotMachineUI.HasSpecificMachineScale() == true)
    {
      ApplyUISpecificScales(Scales);
    }
    else if (m_isAdjustedForChallenges != isChallengesActive)
    {
      Vector3 spinButtonOffset;

      // Both aspect branches currently use the same offsets.
      if ((float)Screen.width / (float)Screen.height < 1.4f)
      {
        // Offset Positions
        if (isChallengesActive)
          spinButtonOffset = new Vector3(0, 1.5f);
        else
          spinButtonOffset = new Vector3(0, -1.5f);
      }
      else
      {
        // Offset Positions
        if (isChallengesActive)
          spinButtonOffset = new Vector3(0, 1.5f);
        else
          spinButtonOffset = new Vector3(0, -1.5f);
      }

      MainMachineView.gameObject.transform.localPosition += spinButtonOffset;

      // Set other objects to be scaled
      foreach (var obj in ObjectsToScale)
      {
        obj.transform.localPosition += spinButtonOffset;
      }

      m_isAdjustedForChallenges = isChallengesActive;
    }
  }

  /// <summary>
  /// Runs at most once per root. The machine UI's position is added and its scale assigned to the
  /// machine view and to each object in ObjectsToScale.
  /// </summary>
  private void ApplyUISpecificScales(ScaleOptions scales)
  {
    if (UIScaled)
    {
      return;
    }

    Vector3 machineSpecificPosition = UI.CurrentSlotMachineUI.GetSpecificMachinePosition(scales);
    Vector3 machineSpecificScale = UI.CurrentSlotMachineUI.GetSpecificMachineScale(scales);

    MainMachineView.gameObject.transform.localPosition += machineSpecificPosition;

    MainMachineView.gameObject.transform.localScale = machineSpecificScale;

    // Set other objects to be scaled
    foreach (var obj in ObjectsToScale)
    {
      obj.transform.localScale = machineSpecificScale;
      obj.transform.localPosition += machineSpecificPosition;
    }

    UIScaled = true;
  }

  /// <summary>
  /// InitMachineUI must build the machine UI before any CurrentSlotMachineUI call below. The bet
  /// and spin handlers are hooked before the forced AdjustBet call, so any bet-change event that
  /// call raises is handled.
  /// </summary>
  private void InitUI()
  {
    UI.InitMachineUI(Logic.PrimaryMachine.Config);

    SetupProgressiveJackpots();

    UI.Camera.gameObject.SetActive(true);
    // A depth-only clear keeps what earlier cameras rendered and draws the UI on top of it.
    UI.Camera.clearFlags = CameraClearFlags.Depth;


    if (BottomUIOverride != null)
    {
      SetBottomUIOverride(BottomUIOverride, BottomUIText);
    }

    // Manually call button changes to configure buttons for our new machine
    UI.CurrentSlotMachineUI.UpdateBetButton(false, false);
    UI.CurrentSlotMachineUI.SetHighRollerUIState(false);
    UI.UIAdjustmentsAllowed = true;

    // Update the labels
    UI.CurrentSlotMachineUI.UpdateCredits(UserManager.Instance.User.Credits, true);
    UI.CurrentSlotMachineUI.UpdateWin(0, false, true);
    UI.CurrentSlotMachineUI.UpdateExp(UserManager.Instance.User.Exp, true);
    UI.CurrentSlotMachineUI.Bet = User.BetAmount;

    // Bets come from the user's level plus 10; with exactly one bet available, the bet buttons are
    // turned off.
    var bets = ConfigManager.Instance.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum + 10, Logic.PrimaryMachine.Config.Name);
    UI.CurrentSlotMachineUI.SetBetButtonStates(bets.Count != 1);

    // The panels are exclusive: the real-time tournament window replaces the scene's tournament
    // window, else the level tournament window shows when allowed, else the cross-promo window
    // when allowed.
    if (UI.YoloTournamentWindowPrefab != null && RTTournamentManager.Instance.CanShow(UserManager.Instance))
    {
      tournamentWindow = Instantiate<YoloTournamentWindow>(UI.YoloTournamentWindowPrefab);
      tournamentWindow.gameObject.SetActive(true);
      if (UI.TournamentWindow != null)
      {
        // Placed beside the scene's tournament window, reset to its parent's origin at unit scale,
        // and the old window is then hidden.
        tournamentWindow.gameObject.transform.parent = UI.TournamentWindow.transform.parent;
        tournamentWindow.gameObject.transform.localPosition = new Vector3(0, 0, 0);
        tournamentWindow.gameObject.transform.localScale = Vector3.one;

        UI.TournamentWindow.gameObject.SetActive(false);
      }
    }
    else if (UI.TournamentWindow != null && UI.TournamentWindow.gameObject != null)
    {
      bool tournamentActive = UILogic.CanShowTournamentUI(Logic.PrimaryMachine.Config.Name);
      if (tournamentActive)
      {
        UI.TournamentWindow.gameObject.SetActive(tournamentActive);

        UI.TournamentWindow.StartTournament(Logic.PrimaryMachine.Config.Name);
      }

      UI.TournamentWindow.gameObject.SetActive(tournamentActive);
    }
    else if (UI.CrossPromoWindow != null && UI.CrossPromoWindow.gameObject != null)
    {
      bool canShow = UILogic.CanShowCrossPromoUI(Logic.PrimaryMachine.Config.Name);
      UI.CrossPromoWindow.gameObject.SetActive(canShow);
    }

    tk2dUIManager.Instance.UICamera = UI.Camera;

    // Register for events
    Logic.OnBetChange += OnBetChanged;
    Logic.OnBetChangedAutomatically += OnBetChangedAutomatically;
    UI.OnUISpin_Down += UISpin_Down;
    UI.OnUISpin_Up += UISpin_Up;
    UI.OnUIAddBet += UIAddBet;
    UI.OnUISubBet += UISubBet;
    UI.OnUIMaxBet += UIMaxBet;
    UI.OnGotoLobby += UI_OnGotoLobby;
    UI.OnUIMenuClicked += UI_OnUIMenuClicked;
    UI.OnDisplayingHelp += InfoButton_OnClick;
    UI.OnJumpToMachine += UI_OnJumpToMachine;
    UI.OnSetAutoSpin += EnableForceAutospin;
    UI.OnUnsetAutoSpin += DisableForceAutospin;
    UI.OnStopAutoSpin += StopAutospin;

    UI.ActivateUI();

    // Force a bet update
    Logic.AdjustBet(0, 0, false, false);

    // For progressive machines, the UI's progressive mode is set directly when no bet dialog comes
    // back; otherwise the toasters are passed false.
    if (GameConfig.Instance.GetProgressiveConfigForMachine(MachineName) != null)
    {
      SimpleProgressiveBetDialog progressiveBetDialog = UI.ShowProgressiveJackpotDialog(Logic.PrimaryMachine.Config);
      if (progressiveBetDialog == null)
      {
        UI.CurrentSlotMachineUI.ModifyProgressiveUI(true);
      }
      else
      {
        UI.CurrentSlotMachineUI.HideProgressiveToasters(false);
      }
    }

    // Initialize the bet sound index based on user's current bet amount
    InitBetSoundIndexBasedOnUserBetAmount();
  }

  /// <summary>
  /// Virtual, so a subclass can change how the bottom bar is replaced.
  /// </summary>
  protected virtual void SetBottomUIOverride(BaseBottomUI BottomUIOverride, string BottomUIText)
  {
    UI.CurrentSlotMachineUI.SetBottomUIOverride(BottomUIOverride, BottomUIText);
  }

  /// <summary>
  /// Also runs when Start returned early: the tournament window, Logic and UI are each null-checked
  /// before use.
  /// </summary>
  private void DestroyUI()
  {
    if (tournamentWindow != null)
    {
      Destroy(tournamentWindow.gameObject);
      tournamentWindow = null;
    }

    if (Logic != null)
    {
      Logic.OnBetChange -= OnBetChanged;
    }

    if (Logic != null)
    {
      Logic.OnBetChangedAutomatically -= OnBetChangedAutomatically;
    }

    if (UI == null)
    {
      return;
    }

    UI.OnUISpin_Down -= UISpin_Down;
    UI.OnUISpin_Up -= UISpin_Up;
    UI.OnUIAddBet -= UIAddBet;
    UI.OnUISubBet -= UISubBet;
    UI.OnUIMaxBet -= UIMaxBet;
    UI.OnGotoLobby -= UI_OnGotoLobby;
    UI.OnUIMenuClicked -= UI_OnUIMenuClicked;
    UI.OnDisplayingHelp -= InfoButton_OnClick;
    UI.OnJumpToMachine -= UI_OnJumpToMachine;
    UI.DestroyMachineUI();

    UI = null;
  }

  /// <summary>
  /// Only hides this root and the UI camera; the scene is not unloaded here, and GameLogic performs
  /// the jump.
  /// </summary>
  private void UI_OnJumpToMachine(string machineName, string loadType, bool isHighRoller)
  {
    StatsManager.Instance.LogEvent("Machine_DirectJump", new Dictionary<string, object>() { { "MachineName", machineName } });

    // Hide ourselves for now
    this.gameObject.SetActive(false);

    // Hide the camera too
    UI.Camera.gameObject.SetActive(false);

    // Do the jump
    GameLogic.JumpToMachine(machineName, loadType, isHighRoller);
  }

  private static TextAsset TryLoadConfig(string configName)
  {
    try
    {
      if (SlotLoader.LatestLoader != null)
      {
        var bundle = SlotLoader.LatestLoader.Bundle;
        return bundle.LoadAsset<TextAsset>(configName);
      }
      else
      {
        return Resources.Load<TextAsset>(configName);
      }
    }
    catch { }

    return null;
  }

  /// <summary>
  /// Runs on the physics step and refreshes the progressive values only for progressive machines.
  /// </summary>
  private void FixedUpdate()
  {
    // Update timer if needed
    if (IsProgressive)
    {
      UI.CurrentSlotMachineUI.UpdateProgressiveUI(MachineName);
    }
  }

  /// <summary>
  /// A bet change needs three things: the previously spun machine's view is not blocking, the
  /// current view is not blocking, and play is on the primary machine.
  /// </summary>
  protected bool CanChangeBet()
  {
    // We cannot change the bet if the last machine is still animating
    if (LastMachineIsBlockingUIActions() == true)
    {
      return false;
    }

    // We cannot change the bet if our view is doing stuff
    SimpleMachineFeature curView = GetMachineViewForMachine(Logic.CurrentMachine);

    if (curView.IsBlockingUIActions() == true)
    {
      return false;
    }

    // We cannot change the bet if we are not the primary machine
    if (Logic.CurrentMachine != Logic.PrimaryMachine)
    {
      return false;
    }

    return true;
  }

  /// <summary>
  /// Writes into LastSpinResult, so a spin must have happened first; it then recomputes the current
  /// machine for the user's bet.
  /// </summary>
  public void SetLastMachine(Engine.ISlotMachine machine)
  {
    LastSpinResult.PreviousMachine = machine;
    LastSpinResult.CurrentView = GetMachineViewForMachine(machine);
    Logic.CurrentMachine = Logic.DecideCurrentMachine(User.BetAmount);
  }

  /// <summary>
  /// Runs one spin from start to finish. It sets the spin button, skips or aborts if the last
  /// machine is still animating, and refuses if the view cannot spin or credits are short. It then
  /// reports the bet, calls Logic.Spin, picks the view that plays the result and hooks
  /// OnMachineIdle so auto spin can follow.
  /// </summary>
  protected virtual void OnSpin(bool forceTransition = false)
  {
    // Update the button state
    if (!Logic.IsInFreeSpin())
    {
      if (!string.IsNullOrEmpty(ButtonStateOverride))
      {
        string overrideText = string.Empty;

        // Reads LastSpinResult.PreviousMachine, so this branch expects an earlier spin.
        if (LastSpinResult.PreviousMachine.GetMachineIdentifier() == MachineConfig.MACHINE_TYPE_FREE_SPIN)
        {
          // Shows the remaining count of that machine's bet resource, truncated to an int.
          overrideText = ((int)UserManager.Instance.User.GetResource(LastSpinResult.PreviousMachine.GetBetResourceName()).Count).ToString();
        }

        if (!string.IsNullOrEmpty(overrideText))
        {
          UI.CurrentSlotMachineUI.SetSpinButtonState(ButtonStateOverride, overrideText);
        }
      }
      else if (AutoSpinning == true)
      {

        if (Logic.CurrentMachine.Config != null)
        {
          UI.CurrentSlotMachineUI.SetSpinButtonState("autospin");
        }
      }
      else
      {
        UI.CurrentSlotMachineUI.SetSpinButtonState("default");
      }
    }
    // Try to see if the last machine is still animating


    SimpleMachineFeature curView = GetMachineViewForMachine(Logic.CurrentMachine);
    // A press while the reels still animate acts as a skip; the press is dropped only if the view
    // is still busy after skipping.
    if (LastMachineIsAnimating() == true)
    {
      // If it is, then we must stop it!
      Sound.Stop();

      // unless user is auto spinning, try to skip the last machine.
      if (UserTriggeredAutoSpin == false)
      {
        // There's a chance that the last machine and current are not the same.
        if (Logic.CurrentMachine != LastSpinResult.PreviousMachine)
        {
          // And we should call skip last machine if this is the case.
          SkipOnLastMachine();
        }

        curView.TrySkip();
      }

      // If we are still animating after the skip we abort this spin
      if (LastMachineIsAnimating())
      {
        return;
      }
    }

    // Check if its ok to spin
    if (curView != null && curView.CanSpin() == false)
    {
      // If button is transitioning to autospin, block button interactions thru UI.CurrentSlotMachineUI.IsBlockingInput
      if (UI.CurrentSlotMachineUI is ClassicMachineSpecificUI && ((ClassicMachineSpecificUI)UI.CurrentSlotMachineUI).SpinImageButton.State == 1)
      {
        return;
      }

      // A press on a view that cannot spin skips its animation instead of starting a spin.
      Sound.Stop();
      curView.TrySkip();
      return;
    }
    Mission activeMission = MissionManager.Instance.ActiveMission;

    if (activeMission is FreeMaxBetMission)
    {
      this.Logic.FreeSpin = !this.Logic.IsInFreeSpin();
    }
    // Check to see if we can even do this spin
    if (!Logic.CanSpin() && Logic.CurrentMachine == Logic.PrimaryMachine)
    {
      // A failed credit check blocks only the primary machine; feature machines skip this check.
      UI.DisplayOutOfCreditsDialog();
      StatsManager.Instance.LogEvent("outOfCredits", new Dictionary<string, object>() { { "level", User.Level.LevelNum.ToString() }, { "machine", Logic.PrimaryMachine.Config.Name }, { "isFeatured", (UserManager.Instance.User.GetResource("isFeatured").Count == 1.0f) } }, false, 0, true);
      return;
    }

    // Sync the machine view to the engine
    if (CurrentFeatureView != null)
    {
      // The old view is unhooked first, and curView is hooked again after DoSpin, so OnMachineIdle
      // stays attached to exactly one view.
      CurrentFeatureView.OnIdle -= OnMachineIdle;
    }
    // Sync the machine view to the engine
    CurrentFeatureView = curView;

    if (Logic.IsInFreeSpin())
    {
      // Counts the spin about to start, so with 5 free spins left the button shows 4.
      int result = (int)UserManager.Instance.User.GetResource(this.LastSpinResult.CurrentView.Machine.GetBetResourceName()).Count - 1;
      UI.CurrentSlotMachineUI.SetSpinButtonState("freespin", result.ToString());
    }
    // Track the spin
    ChallengeManager.Instance.OnBet(User.BetAmount, UI);
    // The last flag is true only when play is off the primary machine and not in free spins.
    MissionManager.Instance.OnBet(User.BetAmount, MachineName, Logic.IsInFreeSpin(), Logic.CurrentMachine != Logic.PrimaryMachine && !Logic.IsInFreeSpin());

    PiggyBankManager.Instance.OnBet(User.BetAmount);

    if (UserManager.Instance.GetExperiment("Purchase_Protection") > 0)
    {
      PlatformConstants.PurchaseManager.PurchaseProtectedSpin();
    }

    UI.CurrentSlotMachineUI.SpinBetDoober(5);

    // Save off credits
    double lastCredits = User.Credits;

    // Now we spin it
    curView.PrepForSpin();
    LastSpinResult = Logic.Spin();
    LogSpinStat();

    // Only the primary view updates credits right away, showing the pre-spin total plus
    // SpinCost.Count: 1000 credits and a Count of -100 display 900. A primary spin without a
    // SpinCost throws.
    if (curView == MainMachineView)
    {
      if (LastSpinResult.Spin.Result.SpinCost != null)
      {
        if (LastSpinResult.Spin.Result.SpinCost.Name == "Credits")
        {
          double newCredits = lastCredits + LastSpinResult.Spin.Result.SpinCost.Count;
          UI.CurrentSlotMachineUI.UpdateCredits(newCredits, true);
        }
      }
      else
      {
        throw (new Exception("Spin Cost is not specified in Engine"));
      }
    }

    // We might have transitioned to a new machine, sync to the event if needed
    if (LastSpinResult.ChangedMachine != null)
    {
      // Force autospin to start up again
      curView.OnIdle += TurnOnAutospinOnce;

      //if there's a transition that requires that we should hide the UI, then dont autospin.
      if (LastSpinResult.PreviousMachine.ShouldAutoSpinInTransition() == true)
      {
        // If the previous machine auto-spins through transitions, the new machine's view plays
        // next. Otherwise the engine's switch is undone and play stays on the previous machine and
        // the current view.
        LastSpinResult.CurrentView = GetMachineViewForMachine(LastSpinResult.ChangedMachine);
      }
      else
      {
        LastSpinResult.CurrentView = curView;
        LastSpinResult.ChangedMachine = LastSpinResult.PreviousMachine;
        Logic.CurrentMachine = LastSpinResult.PreviousMachine;
      }

      // Re-adjust the bet for this new machine
      Logic.AdjustBet(0, User.BetAmount, false, false);
    }
    else
    {
      LastSpinResult.CurrentView = curView;
    }

    // Set autoSpin to false after this spin (prior behavior was carried on until next spin)
    if (LastSpinResult.PreviousMachine != null && LastSpinResult.PreviousMachine.ShouldAutoSpinInTransition() == false)
    {
      AutoSpinning = false;
    }

    curView.DoSpin(LastSpinResult);

    // Hooked after DoSpin; when the view goes idle, OnMachineIdle saves the user and drives the
    // auto spin loop.
    curView.OnIdle += OnMachineIdle;

    UI.CurrentSlotMachineUI.HideProgressiveToasters(true);

    UpdateMachineDailyChallengeGUI();

    // Only the first spin of a session swaps in post-first-spin music, with a near-instant
    // crossfade, and starts the idle fade loop, which then keeps restarting itself.
    if (SpinCount == 0)
    {
      if (curView.PostFirstSpinMusic != null)
      {
        AudioSource newSource = null;
        if (curView.LoopPostFirstSpinMusic)
        {
          newSource = SlotsAudioManager.Instance.Loop(curView.PostFirstSpinMusic, 0.0f);
        }
        else
        {
          newSource = SlotsAudioManager.Instance.PlayNewSource(curView.PostFirstSpinMusic);
        }

        if (curView.PostFirstSpinMusicMixerGroup != null)
        {
          newSource.outputAudioMixerGroup = curView.PostFirstSpinMusicMixerGroup;
        }

        CrossfadeTo(newSource, 0.01f);
      }

      StartCoroutine(FadeMusicIfIdle());
    }

    SpinCount++;
  }

  // before reeling anim state gets access to autospin variable, turn off autospin.
  // propagated through view's idle event and is called each spin.
  private void TurnOnAutospinOnce()
  {
    // Runs at the first idle after a machine change. Auto spin stays on while play is in a feature
    // machine and turns off once back on the primary, and the handler then unhooks itself from the
    // current machine's view.
    AutoSpinning = Logic.CurrentMachine == Logic.PrimaryMachine ? false : true;

    SimpleMachineFeature curView = GetMachineViewForMachine(Logic.CurrentMachine);
    curView.OnIdle -= TurnOnAutospinOnce;
  }

  /// <summary>
  /// Adds 1 to a per-machine session counter, named from MachineName plus an auto or manual suffix
  /// chosen by AutoSpinning at spin time.
  /// </summary>
  private void LogSpinStat()
  {
    if (AutoSpinning == true)
    {
      User.UpdateResource(new Resource()
      {
        Name = MachineName + "_AutoSpinCountSession",
        Count = 1
      });
    }
    else
    {
      User.UpdateResource(new Resource()
      {
        Name = MachineName + "_ManualSpinCountSession",
        Count = 1
      });
    }
  }

  /// <summary>
  /// True while the view that last spun reports it cannot spin; false before any spin or when that
  /// machine has no known view.
  /// </summary>
  protected bool LastMachineIsAnimating()
  {
    if (LastSpinResult == null || LastSpinResult.PreviousMachine == null)
      return false;

    SimpleMachineFeature machineView = GetMachineViewForMachine(LastSpinResult.PreviousMachine);
    if (machineView == null)
      return false;

    return !machineView.CanSpin();
  }

  /// <summary>
  /// Same lookup as LastMachineIsAnimating, but asks whether that view blocks UI actions such as
  /// bet changes or leaving.
  /// </summary>
  protected bool LastMachineIsBlockingUIActions()
  {
    if (LastSpinResult == null || LastSpinResult.PreviousMachine == null)
      return false;

    SimpleMachineFeature machineView = GetMachineViewForMachine(LastSpinResult.PreviousMachine);
    if (machineView == null)
      return false;

    return machineView.IsBlockingUIActions();
  }

  /// <summary>
  /// Skips only the previously spun machine's view; OnSpin calls this when that machine differs
  /// from the current one.
  /// </summary>
  protected void SkipOnLastMachine()
  {
    if (LastSpinResult == null || LastSpinResult.PreviousMachine == null)
      return;

    SimpleMachineFeature machineView = GetMachineViewForMachine(LastSpinResult.PreviousMachine);
    if (machineView == null)
      return;

    machineView.TrySkip();
  }

  /// <summary>
  /// The primary view is matched by reference, before the null test. Secondary views are matched by
  /// bet resource name, so two secondaries sharing a resource name both resolve to the first in the
  /// list.
  /// </summary>
  public SimpleMachineFeature GetMachineViewForMachine(Engine.ISlotMachine machine)
  {
    if (MainMachineView.Machine == machine)
    {
      return MainMachineView;
    }

    if (machine == null)
    {
      return null;
    }

    var secondaryMachine = SecondaryMachines.FirstOrDefault(m => m.View.Machine.GetBetResourceName() == machine.GetBetResourceName());
    return secondaryMachine == null ? null : secondaryMachine.View;
  }

  /// <summary>
  /// Button-driven changes go through OnBetChangedAction with fromButtonPress left true, so a bet
  /// sound can play.
  /// </summary>
  protected virtual void OnBetChanged(double previousBet, double newBet, bool canDecrease, bool canIncrease)
  {
    OnBetChangedAction(previousBet, newBet, canDecrease, canIncrease);
  }

  /// <summary>
  /// Automatic changes pass fromButtonPress false, so the UI updates but no bet sound plays.
  /// </summary>
  protected virtual void OnBetChangedAutomatically(double previousBet, double newBet, bool canDecrease, bool canIncrease)
  {
    OnBetChangedAction(previousBet, newBet, canDecrease, canIncrease, false);
  }

  /// <summary>
  /// Updates the bet label and buttons, any BasicFeatureUI, the daily challenge text, the
  /// progressive UI and any multi-scatter jackpot texts, then picks a bet sound from the last bet
  /// button pressed.
  /// </summary>
  protected void OnBetChangedAction(double previousBet, double newBet, bool canDecrease, bool canIncrease, bool fromButtonPress = true)
  {
    UI.CurrentSlotMachineUI.Bet = newBet;
    UI.CurrentSlotMachineUI.UpdateBetButton(canIncrease, canDecrease);

    var basicFeatureUI = FindObjectOfType<BasicFeatureUI>();
    if (basicFeatureUI != null)
    {
      basicFeatureUI.UpdateUI();
    }

    // Machine Specific Daily Challenge GUI Update
    if (UserManager.Instance.GetExperiment("DailyChallenges") == 1)
    {
      // Get reference to ClassicMachineSpecificUI
      ClassicMachineSpecificUI currentMachine = UI.CurrentSlotMachineUI as ClassicMachineSpecificUI;
      if (currentMachine != null)
      {
        // Update Min Bet Text for Daily Challenges
        currentMachine.UpdateDailyMinBetText(newBet);
      }
    }

    // Hide/Modify progressive

    UI.CurrentSlotMachineUI.ModifyProgressiveUI(previousBet, newBet);

    // SFX
    AudioClip audioClip = null;
    // Size of the bet list for the user's level plus 10, the same list
    // InitBetSoundIndexBasedOnUserBetAmount indexes; BetSoundIndex is kept within 1..size.
    int size = ConfigManager.Instance.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum + 10, Logic.PrimaryMachine.Config.Name).Count;

    if (UI.TournamentWindow != null)
    {
      UI.TournamentWindow.StartTournament("null");
    }

    // RecentBetButtonPressed is not cleared after use, so automatic changes also step
    // BetSoundIndex by the last button; their sound is just not played.
    switch (RecentBetButtonPressed)
    {
      case "UIMaxBet":
        {
          BetSoundIndex = size;
          audioClip = this.LoadAsset<AudioClip>("Audio/Sound_BetAscendingMax");
        }
        break;

      case "UIAddBet":
        {
          ++BetSoundIndex;
          // D2 pads the index to two digits, so index 3 loads "Audio/Sound_BetAscending03".
          audioClip = this.LoadAsset<AudioClip>(string.Format("Audio/Sound_BetAscending{0:D2}", BetSoundIndex));
        }
        break;

      case "UISubBet":
        {
          --BetSoundIndex;
          audioClip = this.LoadAsset<AudioClip>(string.Format("Audio/Sound_BetDescending{0:D2}", BetSoundIndex));
        }
        break;

    }

    // Clamps the index to 1..size. With 8 bets, pressing add at index 8 steps to 9, is clamped
    // back to 8 and selects the max clip.
    if (BetSoundIndex <= 1)
    {
      BetSoundIndex = 1;
      audioClip = this.LoadAsset<AudioClip>(string.Format("Audio/Sound_BetDescending{0:D2}", BetSoundIndex));
    }

    if (BetSoundIndex >= size)
    {
      BetSoundIndex = size;
      audioClip = this.LoadAsset<AudioClip>("Audio/Sound_BetAscendingMax");
    }

    // An unchanged bet means the press hit a limit: add plays the max clip and subtract replays
    // the clip for the clamped index.
    if (previousBet == newBet)
    {
      switch (RecentBetButtonPressed)
      {
        case "UIAddBet":
          {
            audioClip = this.LoadAsset<AudioClip>("Audio/Sound_BetAscendingMax");
          }
          break;

        case "UISubBet":
          {
            audioClip = this.LoadAsset<AudioClip>(string.Format("Audio/Sound_BetDescending{0:D2}", BetSoundIndex));
          }
          break;
      }
    }

    if (audioClip != null && fromButtonPress == true)
    {
      SlotsAudioManager.Instance.Play(audioClip);
    }

    // Check for progressives config scenario
    var mj = GetSlotConfig().GetMultiScatterJackpotConfigForMachine(MachineName);
    if (mj != null)
    {
      var feature = GameObject.FindObjectOfType<MultiScatterJackpotFeatureView>();
      if (feature != null)
      {
        feature.UpdateJackpotTexts(mj);

        if (newBet < mj.MinBet)
        {
          Debug.LogError("Bet is not meeting the minBet requirements for multiScatterJackpots.  Fix config for machine: " + CurrentFeatureView.Machine.Config.Name);
        }
      }
    }
  }

  /// <summary>
  /// Maps the current bet to a 1-based position in the level's bet list, so the third bet gives 3.
  /// If the bet is not listed, the index keeps its old value, which is 0 on first load.
  /// </summary>
  private void InitBetSoundIndexBasedOnUserBetAmount()
  {
    var bets = ConfigManager.Instance.GetBetsForLevel(UserManager.Instance.User.Level.LevelNum + 10, Logic.PrimaryMachine.Config.Name);

    for (var i = 0; i < bets.Count; i++)
    {
      if (UserManager.Instance.User.BetAmount == bets[i].BetAmount)
      {
        BetSoundIndex = i + 1;
        break;
      }
    }
  }

  /// <summary>
  /// A press spins at once unless SpinDown is still set from an earlier press 0.9 s or more ago. On
  /// the primary machine a press also stops non-forced auto spin, and HoldSpin checks after 1 s
  /// whether the press became a hold.
  /// </summary>
  protected virtual void UISpin_Down()
  {
    UserTriggeredAutoSpin = false;

    if (!HeldSpinTimeElapsed())
    {
      OnSpin();
    }

    // Runs after OnSpin, so that spin is logged and drawn with the auto spin state it started
    // with.
    if (Logic.CurrentMachine == Logic.PrimaryMachine && ForceAutoSpinning == false)
    {
      StopAutospin();
    }

    SpinDown = true;
    LastSpinClick = Time.time;
    StartCoroutine(HoldSpin());
  }

  private void UISpin_Up()
  {
    SpinDown = false;
  }

  /// <summary>
  /// The 0.9 s threshold in HeldSpinTimeElapsed sits below the 1 s wait, so a button held through
  /// the wait passes. A hold marks auto spin as user-triggered and spins, and OnMachineIdle
  /// continues from there.
  /// </summary>
  private IEnumerator HoldSpin()
  {
    // This is greater than 500ms to set our threshold just beyond double-click timing.
    // This 500ms is too strict for some users, so 999ms will create less of a perceived delay.
    yield return new WaitForSeconds(1.0f);

    // if held for 1 second or more...
    if (HeldSpinTimeElapsed())
    {
      UserTriggeredAutoSpin = true;
      AutoSpinning = true;
      OnSpin();
    }

    yield return null;
  }

  /// <summary>
  /// True only while held and at least 0.9 s after the press; pressed at 10.0 s and checked at 11.0
  /// s gives 1.0, which passes.
  /// </summary>
  private bool HeldSpinTimeElapsed()
  {
    return (SpinDown &&
            ((double)Time.time - (double)LastSpinClick) >= 0.9);
  }

  private void UI_OnUIMenuClicked()
  {
    UI.OpenMenu("slotmachine");
  }

  private void InfoButton_OnClick()
  {
    ShowInfoDialog(IndividualMachineInfoDialog.INFO_BUTTON);
  }

  /// <summary>
  /// Either dialog is queued rather than shown directly, and both return to the machine through
  /// IndividualMachineInfoDialog_OnPlayClicked.
  /// </summary>
  private void ShowInfoDialog(string source)
  {
    if (UseAutoInfoPaylines)
    {
      var infoDialog = UI.DialogManager.CreateDialog<AutoInfoPaylinesDialog>("AutoRewardPaylines/AutoRewardPaylines", "DialogPrefabs/");
      infoDialog.ArtSet = InfoDialogSymbolArtSet;
      infoDialog.Init(source, Logic.PrimaryMachine.Config, FeatureTabPrefab);
      infoDialog.OnPlayClicked += IndividualMachineInfoDialog_OnPlayClicked;
      UI.DialogManager.Queue(infoDialog);
    }
    else
    {
      var infoDialog = UI.DialogManager.CreateDialog<IndividualMachineInfoDialog>("IndividualMachineInfoDialog", "DialogPrefabs/");
      infoDialog.Init(Logic.PrimaryMachine.Config, source, InfoAndPaylinesPrefab);
      infoDialog.OnPlayClicked += IndividualMachineInfoDialog_OnPlayClicked;
      UI.DialogManager.Queue(infoDialog);
    }
  }

  /// <summary>
  /// Marks help as viewed for this machine, then reactivates the UI with modal mode off.
  /// </summary>
  private void IndividualMachineInfoDialog_OnPlayClicked()
  {
    StatsManager.Instance.QuickEvent("Machine_HelpClosed");
    UserManager.Instance.User.SetViewedHelpForMachine(MachineName);

    UI.ActivateUI();
    UI.Modal = ModalMode.Off;
  }

  public void UI_OnGotoLobby(object sender, EventArgs e)
  {
    // Only leave while the primary machine is idle
    if (Logic.CurrentMachine != Logic.PrimaryMachine || LastMachineIsBlockingUIActions() || GetMachineViewForMachine(Logic.CurrentMachine).IsBlockingUIActions() || Logic.IsInFreeSpin())
    {
      return;
    }

    // With FadeoutTransitionToLobby set, the fade runs as a coroutine on UnityRunner rather than
    // on this object.
    UXConfig uxConfig = PlatformConstants.GetConfig<UXConfig>();
    if (uxConfig != null && uxConfig.FadeoutTransitionToLobby)
    {
      UnityRunner.Instance.StartCoroutine(FadeToLobby());
    }
    else
    {
      GoToLobby();
    }
  }

  /// <summary>
  /// Waits for the mission or hourly UI fade when the machine UI is one of those types. Each fade
  /// is started with 0.5 but awaited for the UI's FadeOutTime, and the lobby loads afterwards.
  /// </summary>
  public IEnumerator FadeToLobby()
  {
    if (UI.CurrentSlotMachineUI is MissionMachineSpecificUI)
    {
      var machineUI = UI.CurrentSlotMachineUI as MissionMachineSpecificUI;
      if (machineUI != null)
      {
        UnityRunner.Instance.StartCoroutine(machineUI.BeginFadeOut(0.5f));
        yield return new WaitForSeconds(machineUI.FadeOutTime);
      }
    }

    if (UI.CurrentSlotMachineUI is HourlyMachineSpecificUI)
    {
      var machineUI = UI.CurrentSlotMachineUI as HourlyMachineSpecificUI;
      if (machineUI != null)
      {
        UnityRunner.Instance.StartCoroutine(machineUI.BeginFadeOut(0.5f));
        yield return new WaitForSeconds(machineUI.FadeOutTime);
      }
    }

    GoToLobby();
  }

  /// <summary>
  /// Removes the machine's override mixer and clears buffs for this machine's name and bet
  /// resource, then checks the NPS survey before loading LobbyLoader.
  /// </summary>
  private void GoToLobby()
  {
    SlotsAudioManager.Instance.UnsetOverrideMixer();

    if (User != null && User.BuffManager != null
      && Logic.PrimaryMachine != null && Logic.PrimaryMachine.Config != null)
    {
      User.BuffManager.ClearBuffs(Logic.PrimaryMachine.Config.Name, Logic.PrimaryMachine.Config.BetResource);
    }

    if (Logic.PrimaryMachine != null && Logic.PrimaryMachine.Config != null)
    {
      ShowNPSSurvey();
    }

    SceneManager.LoadScene("LobbyLoader");
  }

  /// <summary>
  /// Goes through the same guards as the lobby button, so leaving is dropped if play is busy when
  /// the delay ends.
  /// </summary>
  protected IEnumerator GotoLobbyInSeconds(float seconds)
  {
    yield return new WaitForSeconds(seconds);
    UI_OnGotoLobby(this, new EventArgs());
  }

  /// <summary>
  /// Does nothing when a MissionAppConfig exists. Otherwise it queues the survey after more than
  /// 100 spins on this machine when it was never rated and more than 259200 seconds (3 days) have
  /// passed since NPSDismissedTime.
  /// </summary>
  private void ShowNPSSurvey()
  {
    MissionAppConfig missions = PlatformConstants.GetConfig<MissionAppConfig>();
    if (missions != null)
    {
      return;
    }

    Engine.User user = UserManager.Instance.User;
    Engine.SlotConfig slotConfig = Logic.PrimaryMachine.Config;

    double spinCount = user.GetResource(slotConfig.Name + "_SpinCount").Count;
    int npsRandomShown = (int)user.GetResource(slotConfig.Name + "_NPSRated").Count;
    double npsDismissedTimeResourceCount = user.GetResource("NPSDismissedTime").Count;
    // Seconds since DateTime.MinValue in UTC; the difference below compares this with the stored
    // NPSDismissedTime count.
    double currentTimeCount = DateTime.UtcNow.Subtract(DateTime.MinValue).TotalSeconds;
    double elapsedSinceDissmissal = currentTimeCount - npsDismissedTimeResourceCount;

    if (spinCount > 100 && npsRandomShown == 0 && elapsedSinceDissmissal > (3 * 24 * 60 * 60))
    {
      var npsDialog = UI.DialogManager.CreateDialog<NPSDialog>("NPSDialog", "DialogPrefabs/");
      npsDialog.Init(slotConfig.Name, spinCount);
      UI.DialogManager.Queue(npsDialog);
    }
  }

  /// <summary>
  /// With a subscriber, each bet button hands its action to it, and the subscriber decides whether
  /// and when to run it; with none, the action runs directly. PostBetAction fires after a change
  /// that passed CanChangeBet.
  /// </summary>
  public event Action<Action> PreBetAction;
  public event Action PostBetAction;

  private void UIMaxBet()
  {
    if (PreBetAction != null)
    {
      PreBetAction(UIMaxBetAction);
    }
    else
    {
      UIMaxBetAction();
    }
  }

  private void UIMaxBetAction()
  {
    if (CanChangeBet())
    {
      RecentBetButtonPressed = "UIMaxBet";

      // Adjust the bet up...
      double prevBet = UserManager.Instance.User.BetAmount;
      // Differs from UIAddBetAction only in the third AdjustBet argument, which is true here.
      Logic.AdjustBet(1, 0, true, true);
      double newBet = UserManager.Instance.User.BetAmount;
      UI.CurrentSlotMachineUI.ModifyProgressiveUI(prevBet, newBet);
      UIPostBet();
    }
  }

  private void UISubBet()
  {
    if (PreBetAction != null)
    {
      PreBetAction(UISubBetAction);
    }
    else
    {
      UISubBetAction();
    }
  }

  private void UISubBetAction()
  {
    if (CanChangeBet())
    {
      RecentBetButtonPressed = "UISubBet";

      // Adjust the bet down...
      double prevBet = UserManager.Instance.User.BetAmount;
      Logic.AdjustBet(-1, 0, false, true);
      double newBet = UserManager.Instance.User.BetAmount;
      UI.CurrentSlotMachineUI.ModifyProgressiveUI(prevBet, newBet);
      UIPostBet();
    }
  }

  private void UIAddBet()
  {
    if (PreBetAction != null)
    {
      PreBetAction(UIAddBetAction);
    }
    else
    {
      UIAddBetAction();
    }
  }

  private void UIAddBetAction()
  {
    if (CanChangeBet())
    {
      RecentBetButtonPressed = "UIAddBet";

      // Adjust the bet up...
      double prevBet = UserManager.Instance.User.BetAmount;
      Logic.AdjustBet(1, 0, false, true);
      double newBet = UserManager.Instance.User.BetAmount;
      UI.CurrentSlotMachineUI.ModifyProgressiveUI(prevBet, newBet);
      UIPostBet();
    }
  }

  private void UIPostBet()
  {
    if (PostBetAction != null)
    {
      PostBetAction();
    }
  }

  /// <summary>
  /// Turns a target amount into a step count: with valid bets [10, 20, 50, 100], current 20 and
  /// target 100 give indexes 1 and 3, so AdjustBet moves by 2. Both amounts must appear in the
  /// list, because First throws when nothing matches.
  /// </summary>
  public void SetBet(double newBet)
  {
    var possibleBets = Logic.GetValidBets();
    int newIndex = possibleBets.Select((bet, index) => new { bet, index })
      .First(pb => pb.bet.BetAmount == newBet).index;
    int curIndex = possibleBets.Select((bet, index) => new { bet, index })
      .First(pb => pb.bet.BetAmount == UserManager.Instance.User.BetAmount).index;

    int indexToChange = (newIndex - curIndex);

    Logic.AdjustBet(indexToChange, 0, false, true);
  }

  /// <summary>
  /// Saves the user at each idle, then either continues the auto spin loop through TryAutoSpin or
  /// clears the main view's auto spin hint.
  /// </summary>
  private void OnMachineIdle()
  {
    UserManager.Instance.Save(true);

    if (AutoSpinning == true)
    {
      StartCoroutine(TryAutoSpin());
    }
    else
    {
      if (MainMachineView.AutoSpinHint == true)
      {
        MainMachineView.AutoSpinHint = false;
      }
    }
  }

  private IEnumerator TryOneAutoSpin()
  {
    yield return null;
    OnSpin();
  }

  /// <summary>
  /// Waits 1 s, or 0.5 s when the last spin had no winnings; turbo replaces this with 0.5 s after a
  /// main-view win and 0.1 s otherwise. AutoSpinning is checked again after the wait, so
  /// StopAutospin during it ends the loop.
  /// </summary>
  private IEnumerator TryAutoSpin()
  {
    float waitTime = 1.0f;
    if (LastSpinResult != null && LastSpinResult.Spin != null && LastSpinResult.Spin.Result.Winnings.Count == 0)
    {
      waitTime = 0.5f;
    }

    if (UserManager.Instance.User.TurboSpin)
    {
      if (MainMachineView.lastSpinWasWin)
      {
        waitTime = 0.5f;
      }
      else
      {
        waitTime = 0.1f;
      }
    }

    yield return new WaitForSeconds(waitTime);

    if (AutoSpinning == true)
    {
      OnSpin();
    }
  }

  /// <summary>
  /// Crossfades to a new audio source
  /// </summary>
  public void CrossfadeTo(AudioSource nextSource, float durationSeconds)
  {
    // Do not crossfade again if we've already started crossfading.
    if (IsCrossfading)
    {
      return;
    }

    // The fade starts from whatever CurrentMusic holds now; NextMusic only records the incoming
    // source until DoCrossfade finishes.
    NextMusic = nextSource;
    StartCoroutine(DoCrossfade(CurrentMusic, NextMusic, durationSeconds));
  }

  /// <summary>
  /// Arms the idle fade: FadeMusicIfIdle lowers the volume only while EnableMusicFade stays true,
  /// and the idle timer restarts from zero.
  /// </summary>
  public void StartFadeMusic()
  {
    EnableMusicFade = true;
    ResetIdleElapsedTime();
  }

  public void ResetIdleElapsedTime()
  {
    IdleElapsedTime = 0.0f;
  }

  /// <summary>
  /// Cancels a fade in progress: clearing EnableMusicFade ends the fade loop, which then restores
  /// full volume.
  /// </summary>
  public void ResetMusicIdle()
  {
    if (CurrentMusic != null)
    {
      CurrentMusic.volume = 1f;
      EnableMusicFade = false;
    }
  }

  /// <summary>
  /// Counts IdleElapsedTime up to 6. If the current view allows fading and the music is audible, it
  /// lowers the volume linearly over another 6 while EnableMusicFade holds, ending at 0, or back at
  /// 1 if cancelled. It then resets both flags and starts a fresh run, so the loop continues once
  /// OnSpin has started it.
  /// </summary>
  private IEnumerator FadeMusicIfIdle()
  {
    while (IdleElapsedTime < IDLE_MUSIC_FADE_TIME)
    {
      yield return null;
      // Adds the fixed step once per rendered frame; at 60 fps with a 0.02 step, 6 units take 300
      // frames, about 5 s.
      IdleElapsedTime += Time.fixedDeltaTime;
    }

    if (CurrentFeatureView.AllowMusicFading && CurrentMusic != null && CurrentMusic.volume > 0.0f)
    {
      float elapsed = 0.0f;
      while (elapsed < IDLE_MUSIC_FADE_TIME && EnableMusicFade)
      {
        if (CurrentMusic != null)
        {
          CurrentMusic.volume = Mathf.Lerp(1.0f, 0.0f, (elapsed / IDLE_MUSIC_FADE_TIME));
        }

        yield return null;
        elapsed += Time.fixedDeltaTime;
      }

      if (EnableMusicFade)
      {
        CurrentMusic.volume = 0.0f;
      }
      else
      {
        CurrentMusic.volume = 1;
      }
    }

    IdleElapsedTime = 0.0f;
    EnableMusicFade = false;

    StopCoroutine(FadeMusicIfIdle());
    StartCoroutine(FadeMusicIfIdle());
  }

  /// <summary>
  /// Does the crossfade between two audio sources.
  /// Takes the most recent primary and secondary audio source.
  /// </summary>
  private IEnumerator DoCrossfade(AudioSource primary, AudioSource secondary, float durationSeconds)
  {
    IsCrossfading = true;

    float elapsed = 0.0f;
    while (elapsed < durationSeconds)
    {
      if (primary != null)
      {
        // Volumes move linearly in opposite directions, so halfway through a 2 s fade both sources
        // sit at 0.5.
        primary.volume = Mathf.Lerp(1.0f, 0.0f, elapsed / durationSeconds);
      }

      if (secondary != null)
      {
        secondary.volume = Mathf.Lerp(0.0f, 1.0f, elapsed / durationSeconds);
      }

      yield return null;
      elapsed += Time.fixedDeltaTime;
    }

    // We do this just to be safe in case our elapsed time is not exactly 'durationSeconds'.
    if (primary != null)
    {
      primary.volume = Mathf.Lerp(1.0f, 0.0f, 1);
    }
    if (secondary != null)
    {
      secondary.volume = Mathf.Lerp(0.0f, 1.0f, 1);
    }

    // The new source becomes CurrentMusic only after the fade, and the old one is stopped there,
    // not destroyed.
    CurrentMusic = secondary;
    NextMusic = null;
    if (primary != null)
    {
      primary.Stop();
    }
    IsCrossfading = false;
  }

  /// <summary>
  /// Only the classic machine UI's spin, bet and lobby buttons are toggled; other UI types are left
  /// as they are.
  /// </summary>
  public void EnableDisableUIButtons(bool isEnable)
  {
    BaseMachineSpecificUI machineUI = UI.CurrentSlotMachineUI;

    if (machineUI != null && machineUI is ClassicMachineSpecificUI)
    {
      ((ClassicMachineSpecificUI)machineUI).SpinButton.enabled = isEnable;
      ((ClassicMachineSpecificUI)machineUI).BetAddButton.enabled = isEnable;
      ((ClassicMachineSpecificUI)machineUI).BetSubtractButton.enabled = isEnable;
      ((ClassicMachineSpecificUI)machineUI).LobbyButton.enabled = isEnable;
    }
  }

  /// <summary>
  /// Loads asset, but will first check if it is part of the machine's set asset references. If it is, we return this instead.
  /// </summary>
  /// <typeparam name="T"></typeparam>
  /// <param name="assetName"></param>
  /// <returns></returns>
  public T LoadAsset<T>(string assetName) where T : UnityEngine.Object
  {
    // We want to trim away any directories, since we want to store the asset under its reference name and 
    //  we wish to be consistent whether or not we specify the sub-folders. First check if is a prefab
    string tokenizedAssetName = assetName;
    // The text after the last '/' is the reference key, so "Audio/Sound_BetAscendingMax" looks up
    // "Sound_BetAscendingMax"; the full path is kept for the Resources fallback.
    int lastDirDelimiter = tokenizedAssetName.LastIndexOf('/');
    if (lastDirDelimiter >= 0)
    {
      tokenizedAssetName = assetName.Substring(lastDirDelimiter + 1);
    }

    // Reference lists are consulted only when T is exactly GameObject or AudioClip; any other
    // type, or a name not in the list, goes to Resources.Load.
    if (PrefabReferences != null && typeof(T) == typeof(UnityEngine.GameObject))
    {
      if (PrefabReferences.Contains(tokenizedAssetName))
      {
        return PrefabReferences.Get(tokenizedAssetName) as T;
      }
    }

    // Fall back to audio
    if (AudioReferences != null && typeof(T) == typeof(UnityEngine.AudioClip))
    {
      if (AudioReferences.Contains(tokenizedAssetName))
      {
        return AudioReferences.Get(tokenizedAssetName) as T;
      }
    }

    // Default to resource loadings
    return Resources.Load<T>(assetName);
  }

  public Engine.SlotConfig GetSlotConfig()
  {
    return Logic.Config;
  }

  /// <summary>
  /// Clears the shared cross-feature state when play comes back to the primary machine.
  /// </summary>
  public void ReturningToPrimary()
  {
    CFStateContainer.Reset();
  }

  public void MuteCurrentMusic()
  {
    if (CurrentMusic != null)
    {
      CurrentMusic.volume = 0.0f;
    }
  }

  /// <summary>
  /// Resets the idle timer so the idle fade starts counting again, then fades CurrentMusic in after
  /// the given delay.
  /// </summary>
  public void StartFadeInCurrentMusic(float durationSeconds = 0, float delay = 0)
  {
    ResetIdleElapsedTime();
    StopCoroutine(FadeInCurrentMusic(durationSeconds, delay));
    StartCoroutine(FadeInCurrentMusic(durationSeconds, delay));
  }

  /// <summary>
  /// A zero duration skips the loop and leaves the current volume unchanged, for example still 0
  /// after MuteCurrentMusic.
  /// </summary>
  private IEnumerator FadeInCurrentMusic(float durationSeconds, float delay = 0)
  {
    float elapsed = 0.0f;
    yield return new WaitForSeconds(delay);
    if (CurrentMusic != null)
    {
      while (elapsed < durationSeconds)
      {
        if (CurrentMusic != null)
        {
          CurrentMusic.volume = Mathf.Lerp(0.0f, 1.0f, (elapsed / durationSeconds));
        }

        yield return null;
        elapsed += Time.fixedDeltaTime;
      }
    }
  }

  /// <summary>
  /// Sets up the source the same way Start does for the main music: loop or one-shot, an optional
  /// mixer group, then a crossfade that is ignored while another one is running.
  /// </summary>
  public void PlayMachineMusic(AudioClip music, float durationSeconds, AudioMixerGroup mixerGroup = null, bool loopMusic = true)
  {
    AudioSource newSource = null;
    if (loopMusic)
    {
      newSource = SlotsAudioManager.Instance.Loop(music, 0.0f);
    }
    else
    {
      newSource = SlotsAudioManager.Instance.PlayNewSource(music);
    }

    if (mixerGroup != null)
    {
      newSource.outputAudioMixerGroup = mixerGroup;
    }

    CrossfadeTo(newSource, durationSeconds);
  }
}
