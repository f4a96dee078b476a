using System;
using System.Collections;
using System.Collections.Generic;
using Assets.SlotMachineLogic;
using Engine;
using Facebook.Unity;
using UnityEngine.SceneManagement;
using Talvirio.Api;
using UnityEngine;
using System.Linq;
using RTTournaments;
using Talvirio;

/// <summary>
/// Runs the startup steps as a dependency graph, moves the progress bar as steps finish, and enters
/// the game after the last one.
/// </summary>
public class PreLobbyLogic : MonoBehaviour
{
    
    public Camera LoadCam;
    public LoadingBar ProgressBar;
    public static string CONFIG_LOADED_FROM = null;
    
    
    public static string DISK_GAME_BYTES_NAME = "Game.bytes";
    public static string DISK_BUNDLE_BYTES_NAME = "Bundles.bytes";

    private RemoteConfig config = new RemoteConfig();
    private AsyncOperation Async;
    private bool shouldInstrumentPipeline;
    private StartLoadingMusic startLoadingMusic;

    void Awake()
    {
        // Kept across scene loads, so Update keeps running delayed user actions after EnterGame
        // changes scenes.
        DontDestroyOnLoad(this);
    }

    // Use this for initialization
    IEnumerator Start()
    {
        // We want to set the StatsManager up with the initial variables first.
        StatsManager.Instance.Init(true);

        Logger.LogHandlers += Util.LogHandler;
        BundleConfig.CurrentPlatform = Util.GetPromoPlatform();

        LoadCam.transparencySortMode = TransparencySortMode.Orthographic;

        // Decided before the first LogEvent, so a session logs either every load event or none.
        DecideIfInitPipelineShouldBeInstrumented();

        // Reset the progress bar
        ProgressBar.Value = 0;

        //Create the initialization pipeline
        InitPipeline pipeline = BuildInitializationPipeline();
        // Subscribed before Run, so no step completion is missed.
        pipeline.OnStepCompleted += OnStepCompleted;

        // Give enough time for the progress bar update to take place so that players
        // emerging from the previous screen see it at 0%.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        LogEvent("loadingStart");

        // Start loading everything
		pipeline.Run();
    }

    private void Update()
    {
        UserManager.Instance.CheckAndRunDelayedActions();
    }

    /// <summary>
    /// Constructs all the init steps and adds them to the pipeline.
    /// </summary>
    /// <remarks>
    /// WARNING: It's important to pay attention to the dependencies as order of operations really does matter in some cases.
    /// </remarks>
    private InitPipeline BuildInitializationPipeline()
    {
        var runner = UnityRunner.Instance;

        // Step definitions.
        IInitStep initTalvirio = InitLambda.Action("InitTalvirio", StartTalvirio);
        InitDeviceOrientation initDeviceOrientation = new InitDeviceOrientation();
        InjectJavascriptForWeb injectJavascriptForWeb = new InjectJavascriptForWeb();
        InitPlugins initPlugins = new InitPlugins();
		InitStoreKitManager initStoreKitManager = new InitStoreKitManager();
        LoadGameConfig loadGameConfig = new LoadGameConfig(DISK_GAME_BYTES_NAME);
		LoadUser loadUser = new LoadUser (runner);
		// Authentication needs both the Talvirio start and the loaded user.
		IInitStep authRocketNetwork = InitLambda.Action("AuthRocketNetwork", () => {
            RocketNetwork.Authenticate();
        });
        IInitStep initNetworkConfig = InitLambda.Action("InitNetworkConfig", () =>
        {
            NetworkConfig.LoadConfig();
        });
        IInitStep initCrossPromo = InitLambda.Action("InitCrossPromo", () =>
        {
            CrossPromotionManager.Init();
        });
        LoadBundleConfig loadBundleConfig = new LoadBundleConfig(runner, DISK_BUNDLE_BYTES_NAME);
        LoadRemoteConfig loadRemoteConfig = new LoadRemoteConfig(config, runner, 5);
        LoadRemoteSeedConfig loadRemoteSeedConfig = new LoadRemoteSeedConfig(8);
        IInitStep finalizeConfig = InitLambda.Action("FinalizeConfig", FinalizeConfig);
        IInitStep pushHandler = InitLambda.Action("InitPushHandler", PushHandler.Instance.Init);
        startLoadingMusic = new StartLoadingMusic();

        // Building the graph. This allows early screens to load as soon as only its dependencies are ready.
        return InitPipeline.Create(graph =>
		{
            // The order in which these steps are added to the graph is not important,
            // as the dependencies are managed by the graph.
            graph.AddItem(initTalvirio); // No dependencies
            graph.AddItem(initDeviceOrientation); // No dependencies
            graph.AddItem(injectJavascriptForWeb); // No dependencies
			graph.AddItem(initPlugins); // No dependencies
			graph.AddItem(initStoreKitManager); // No dependencies

            graph.AddItem(loadGameConfig)
                .DependsOn(initDeviceOrientation);
			graph.AddItem(loadUser)
				.DependsOn(loadGameConfig);
			
			graph.AddItem(authRocketNetwork)
				.DependsOn(initTalvirio, loadUser);
			graph.AddItem(initNetworkConfig)
				.DependsOn(loadUser);
            graph.AddItem(initCrossPromo)
                .DependsOn(loadUser);
            graph.AddItem(loadBundleConfig)
                .DependsOn(loadUser);
            graph.AddItem(loadRemoteConfig)
                .DependsOn(loadUser);
            graph.AddItem(loadRemoteSeedConfig)
                .DependsOn(loadUser);
            // Finalizing needs both the bundle config and the remote config to be loaded.
            graph.AddItem(finalizeConfig)
                .DependsOn(loadBundleConfig, loadRemoteConfig);
            graph.AddItem(startLoadingMusic)
                .DependsOn(loadUser);

            graph.AddItem(pushHandler)
                .DependsOn(initPlugins);
        });
    }

    private void OnStepCompleted(object sender, PipelineStatusArgs e)
    {
        // Example: 3 of 12 steps completed gives 0.25.
        float progress = (float)e.CompletedSteps / (float)e.TotalSteps;
        ProgressBar.Value = progress;

        LogEvent("loadingStep", new Dictionary<string, object>() { { "stepName", e.CompletedStepName } });

        // EnterGame runs only when the completed count reaches the total.
        bool done = e.CompletedSteps == e.TotalSteps;
        if (done)
        {
            EnterGame();
        }
    }

    private void EnterGame()
    {
        MachineModifierManager.Instance.Init();

        // Because we added a fallback, we now need to do another check for the player
        // level of our user and use the fallback as necessary.
        UserManager.Instance.CheckPlayerLevelFallback();

        StatsManager.Instance.SessionStart();

        // The filter is reset to "All" unless the intro experiment is on, a filter is stored, and
        // remembering the lobby position is enabled.
        if (UserManager.Instance.GetExperiment("VideoSlotsIntro") == 0 ||
            !UserManager.Instance.User.HasString("LobbyFilter") ||
            UserManager.Instance.GetExperiment("RememberLobbyPosition") <= 0)
        {
            UserManager.Instance.User.SetString("LobbyFilter", "All");
        }

        Engine.User user = UserManager.Instance.User;
        if(user.Stats.InstallDate != null)
        {
            TimeSpan daysSinceInstall = DateTime.UtcNow - user.Stats.InstallDate.Value;
            // Truncates to whole days, so the flag is set only after a full day since install.
            // Example: 1.5 days becomes 1.
            if ((int)daysSinceInstall.TotalDays > 0)
            {
                user.SetFlag("VerifiedAge");
            }
        }

        LogEvent("loadingFinish");

        // Saved before scenes change.
        UserManager.Instance.Save(true);

        PlatformConstants.PurchaseManager.DoGameStartActions();

        startLoadingMusic.FadeLoadingMusic(2f);

        // Make the persisted objects load first before the lobby loads.
        SceneManager.LoadScene("PersistedElements");

		// LoadScene completes on a later frame, so this search still sees the current scene. A
		// LoadTarget sends the player straight to the slot scene.
		LoadTarget loadTarget = FindObjectOfType<LoadTarget> ();
		if (loadTarget == null) {
			SceneManager.LoadScene("LobbyLoader");
		} else {
			SceneManager.LoadScene ("Slot");
		}
    }

    private static void StartTalvirio()
    {
        // Have to start Talvirio HTTP before utils
        TalvirioCore.Start();
        // Cached configs let networking work before the fresh config loads.
        RocketNetwork.InitFromCache();
        NetworkConfig.InitFromCache();
    }

    /// <summary>
    /// Performs step 3 of our global configuration process (see <c>SlotsConfig</c> for info on the process).
    /// </summary>
    private void FinalizeConfig()
    {
        config.UpdateGameFromConfig();
        UserManager.Instance.TryPublishBlob();
    }

    /// <summary>
    /// 1% of game sessions should be instrumented (see LoadEventArgs for what is measured for our load instrumentation).
    /// </summary>
    private void DecideIfInitPipelineShouldBeInstrumented()
    {
        float probability = 0.01f;

        // Random.value includes both 0 and 1, so this is true about 1% of the time.
        if (UnityEngine.Random.value <= probability)
        {
            shouldInstrumentPipeline = true;
        }
    }

    private void LogEvent(string eventName)
    {
        LogEvent(eventName, new Dictionary<string, object>());
    }

    private void LogEvent(string eventName, Dictionary<string, object> parameters)
    {
        // Uninstrumented sessions send none of these events.
        if (shouldInstrumentPipeline)
        {
            StatsManager.Instance.LogEvent(eventName, parameters, false, 0L, true);
        }
    }
}
