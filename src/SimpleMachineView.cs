/*
 * Drives the view side of a slot machine: it sets up the reels from the machine config, then turns
 * each spin result into a long chain of queued operations that play in order. DoSpin stores the
 * result and clears the old queue state. BuildQueue then adds, in order, the pre-spin resets, the
 * spin and stop steps, the post-spin feature displays, the win displays, any machine transition,
 * the replays and the end-of-spin hooks, and the queue is executed. Init must run before a spin,
 * since it creates the shared lists that the flush, visual-effect and tint operations read and
 * write. Reels, WinningSymbolsWithPosition and the user's locked-reel buffs are read by many steps
 * along the way.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Engine;
using System.Linq;
using DigitalRuby.FastLineRenderer;

/// <summary>
/// A Machine guard in Init makes setup run once, and SubscribeToInit lets other code wait for that
/// setup.
/// </summary>
public class SimpleMachineView : SimpleMachineFeature
{
    /// <summary>
    /// Reel views in column order; SetupReels requires their count to equal the config's ReelCount,
    /// and column index i here is the x used by GetSymbol and UpdateWinningHighlight.
    /// </summary>
    public List<SimpleReelView> Reels;
    /// <summary>
    /// Optional; when set, all its lines are hidden on Start and at the beginning of every spin.
    /// </summary>
    public SimplePaylines Paylines;
    
    /// <summary>
    /// Tells whether symbols draw behind or in front of the generated payline renderer.
    /// </summary>
    public enum PaylineRelativeOrder
    {
        Behind,
        InFront
    };

    public PaylineRelativeOrder SymbolSortOrder;
    public PaylineRelativeOrder WinningSymbolSortOrder;
    /// <summary>
    /// Sorting order handed to every reel in SetupReels. It is 0 unless AutomaticPaylineGeneration
    /// is on; otherwise it is PaylineSortOrder - 2 for Behind and PaylineSortOrder + 1 for InFront,
    /// so the default of 2 gives 0 or 3.
    /// </summary>
    public int SymbolSortOrderOverride
    {
        get
        {
            return AutomaticPaylineGeneration? ((int)SymbolSortOrder == (int)PaylineRelativeOrder.Behind ? (PaylineSortOrder - 2) : (PaylineSortOrder + 1)): 0;
        }
    }
    /// <summary>
    /// Same scheme for winning symbols, but Behind sits only one step below the lines: with
    /// PaylineSortOrder 2, Behind gives 1 and InFront gives 3. A result of 0 is treated as unset by
    /// PutGameObjectInSymbolSortOrder.
    /// </summary>
    public int WinningSymbolSortOrderOverride
    {
        get
        {
            return AutomaticPaylineGeneration ? ((int)WinningSymbolSortOrder == (int)PaylineRelativeOrder.Behind ? (PaylineSortOrder - 1) : (PaylineSortOrder + 1)) : 0;
        }
    }
    #region Properties
    /// <summary>
    /// Copy of AutomaticPaylineRenderer made in Init; it stays null when no template renderer is
    /// assigned.
    /// </summary>
    public FastLineRenderer PaylineRendererInstance { get; protected set; }
    
    /// <summary>
    /// Set by DoSpin before the queue is built; most queue builders read the spin from here rather
    /// than from their parameter.
    /// </summary>
    public FeatureActionResult LastSpinResult { get; protected set; }

    public bool AutoSpinHint { get; set; }

    public int CurrentWinDisplay { get; set; }

    /// <summary>
    /// Symbols currently in winning locations
    /// </summary>
    public List<SymbolWithPosition> WinningSymbolsWithPosition { get; set; }

    /// <summary>
    /// Handed to each StopAllReelsOperation of a normal spin; the replay stops in BuildQueue are
    /// built without it.
    /// </summary>
    public AnimationCurve ReelStopCurve;

    public AudioClip LineCycleAudio;

    public NamedPrefab[] SymbolAnticipations;

    public GameObject ReelAnticipationPrefab;

    public GameObject[] HypeObjects;

    /// <summary>
    /// When above zero, replaces the config's VisibleSymbolsPerReel for reel setup only;
    /// MaskSymbols and UpdateWinningHighlight still use the config value.
    /// </summary>
    public int VisibleSymbolOverride;

    public GameObject GUIGraphic;

    public bool IsJackpotZoomed { get; set; }
    #endregion

    /// <summary>
    /// Inspector value; Start copies it into LineCycleSecondsNormal, and BuildQueue resets it to
    /// that copy on each spin unless turbo mode swaps in LineCycleSecondsTurbo.
    /// </summary>
    public float LineCycleSeconds = 1;
    private float LineCycleSecondsNormal = 1f;
    private float LineCycleSecondsTurbo = 0.5f;
    /// <summary>
    /// How fast should the reels spin
    /// </summary>
    public float SpinReelsSpeed;

    /// <summary>
    /// Replaced in Init by UXData.SpinAcceleration when that value is above zero.
    /// </summary>
    public float SpinAcceleration;

    public float SpinDelayBetweenReels;

    public bool CycleWildsAndScatterWins;

    public bool CycleTallSymbolMultiWinEffect;

    public bool lastSpinWasWin;

    public GameObject PrefabOnBonusWin;

    public tk2dTextMesh PaylineText;
    
    /// <summary>
    /// Turns on the generated payline renderer sort scheme used by the two override properties
    /// above.
    /// </summary>
    public bool AutomaticPaylineGeneration;
    public FastLineRenderer AutomaticPaylineRenderer;
    public bool AutomaticPaylineShowBoxes = true;
    public int  PaylineSortOrder = 2;
    public bool ShowPaylineAnimations = true;

    public float PaylineWidth = 0.1f;

    /// <summary>
    /// Running credit total won on a non-primary machine; DoSpin adds to it, and it is reset to 0
    /// on every machine transition, after being reported by FinalizeExitBonus when returning to the
    /// primary machine.
    /// </summary>
    public double FeatureTotal;

    /// <summary>
    /// When false, entering a secondary machine queues a ResetWinAmountOperation.
    /// </summary>
    public bool KeepWinDisplayBetweenMultipleMachines;

    /// <summary>
    /// When true and the spin changes machine, the standard win animation is not queued, though the
    /// win rollup still is.
    /// </summary>
    public bool SkipWinAnimationBetweenMachines;

    public GameObject PaylineBoardDimmer;

    /// <summary>
    /// Keeps InitRespinDialog from opening a second counter dialog while one is already shown;
    /// CheckRespinDialog clears it when it closes the dialog.
    /// </summary>
    private bool IsShowingRespinCounter { get; set; }
    private RespinCounterDialog RespinCounterDialog { get; set; }

    private bool IsLastReplay { get; set; }

    /// <summary>
    /// Every tween started by TintOverTime is kept here so KillSymbolTintTweens can stop them
    /// together.
    /// </summary>
    public List<Holoville.HOTween.Tweener> TintTweener { get; set; }

    public float TintTweenTime { get; set; }

    public string BonusSymbolName { get; protected set; }

    public int MinBonusTriggerCount { get; protected set; }

    /// <summary>
    /// Set at the end of Init; OnEnable and SubscribeToInit check it because Machine and Root are
    /// not usable before then.
    /// </summary>
    private bool Initialized { get; set; }

    /// <summary>
    /// Callbacks queued by SubscribeToInit before Init finished; Init invokes them once and then
    /// drops them.
    /// </summary>
    private event Action InitCallback;

    public List<FlushSpawnDatum> FinalFlushSpawnData { get; set; }

    public List<GameObject> SymbolVFXInstances { get; set; }

    public List<GameObject> MissionCollectVFXInstances { get; set; }

    public GameObject WildSymbolOverlayPrefab { get; set; }

    public MatchXBonusFeatureView MatchXBonusFeatureView { get; set; }

    /// <summary>
    /// Default values are applied here, so SpinReelsSpeed and LineCycleSecondsNormal settle to
    /// their Start values unless they are changed later.
    /// </summary>
    protected virtual void Start()
    {
        if (Reels == null || Reels.Count == 0)
        {
            Debug.LogError("No Reels defined in SimpleMachineView");
        }

        if (Paylines != null)
        {
            Paylines.HideAllLines();
        }

        // An unset speed of 0 falls back to 2.
        if (SpinReelsSpeed == 0)
        {
            SpinReelsSpeed = 2;
        }
        // Remembers the inspector value so that a turbo spin, which overwrites LineCycleSeconds,
        // can be undone on the next normal spin.
        LineCycleSecondsNormal = LineCycleSeconds;
    }

    public override void FlushBackgroundQueue()
    {
        OperationQueue.ClearBackgroundQueue();
    }

    /// <summary>
    /// Runs its setup only once: when Machine is already set it returns straight away, so repeated
    /// calls leave the lists, reels and queued operations as they are.
    /// </summary>
    public override void Init(ISlotMachine machine, SimpleMachineRoot root)
    {
        if (Machine != null)
        {
            return;
        }

        base.Init(machine, root);

        // These lists must exist before the post-init flush operation and before any spin, because
        // the same list objects are handed to the flush and effect operations, which fill and
        // clear them.
        FinalFlushSpawnData = new List<FlushSpawnDatum>();
        SymbolVFXInstances = new List<GameObject>();
        MissionCollectVFXInstances = new List<GameObject>();
        TintTweener = new List<Holoville.HOTween.Tweener>(); // Initialize Tweener list
        TintTweenTime = 0.2f; // Initialize Tint time

        if (AutomaticPaylineRenderer != null)
        {
            // The copy is created from a template whose material is taken from the template's own
            // Renderer; a template without a Renderer component would throw here.
            AutomaticPaylineRenderer.Material = AutomaticPaylineRenderer.gameObject.GetComponent<Renderer>().sharedMaterial;
            PaylineRendererInstance = FastLineRenderer.CreateWithParent(this.gameObject, AutomaticPaylineRenderer);
            PaylineRendererInstance.SortOrderInLayer = PaylineSortOrder;
            // Z of -1 places the lines in front along the camera axis; world space keeps them
            // aligned to the submachine's reels.
            PaylineRendererInstance.transform.localPosition = new Vector3(0, 0, -1); // set in front of camera
            PaylineRendererInstance.gameObject.layer = LayerMask.NameToLayer("Ortho"); // force on player 2d layer
            PaylineRendererInstance.UseWorldSpace = true; // lines relative to submachine, not local
            PaylineRendererInstance.BoundsScale = new Vector3(1, 1, 1);
        }

        // Needs Machine.Config, so it can only run after base.Init.
        SetupReels();

        CurrentWinDisplay = 0;

        // For this sticky pattern, any buffs stored for this machine and its bet resource are
        // cleared when the view starts.
        if (Machine.Config.StickyPattern == "MultiStickyRespin")
        {
            UserManager.Instance.User.BuffManager.ClearBuffs(Machine.Config.Name, Machine.Config.BetResource);
        }

        if (GUIGraphic != null)
        {
            GUIGraphic.SetActive(false);
        }

        // Set Spin Acceleration if included in SlotUxData, Acceleration is not required to be setup in UXData.
        if (UXData != null)
        {
            // Set Spin Acceleration
            if (UXData.SpinAcceleration > 0f)
            {
                SpinAcceleration = UXData.SpinAcceleration;
            }
        }

        // The flag is set before the callbacks run, so a callback that calls SubscribeToInit is
        // invoked at once rather than queued again.
        this.Initialized = true;
        if (this.InitCallback != null)
        {
            this.InitCallback();
            this.InitCallback = null;
        }

        this.ExecutePostInitOperations();
    }

    /// <summary>
    /// Runs the callback at once when Init has finished, otherwise defers it to the end of Init;
    /// either way it runs exactly once.
    /// </summary>
    public void SubscribeToInit(Action callback)
    {
        if (Initialized)
        {
            callback();
        }
        else
        {
            InitCallback += callback;
        }
    }

    /// <summary>
    /// Queues the starting flush effect and the machine event load, then starts the queue so they
    /// play without a spin.
    /// </summary>
    private void ExecutePostInitOperations()
    {
        OperationQueue.Push(new ShowReelStartFlushOperation(this, SymbolVFXInstances, FinalFlushSpawnData));
        OperationQueue.Push(
            new LambdaOperation(delegate
            {
                MachineEventManager.Instance.LoadMachineEvent(Machine.Config.Name);
            })
        );

        OperationQueue.Execute(false);
    }

    /// <summary>
    /// For a machine whose category is neither free spin nor bonus, the primary machine, an active
    /// bonus event is started here. The object is then switched off, and switched back on only for
    /// primary machines, so secondary machines stay hidden until a transition shows them.
    /// </summary>
    public override void PostRootInit()
    {
        bool isPrimaryMachine = Machine.Config.MachineCategory != MachineConfig.MACHINE_TYPE_FREE_SPIN && Machine.Config.MachineCategory != MachineConfig.MACHINE_TYPE_BONUS;
        var machineEvent = GameEventManager.Instance.GetActiveBonusMachineEvent(Machine.Config.Name, isPrimaryMachine);
        if (machineEvent != null)
        {
            machineEvent.StartBonusFeature(this);
        }

        gameObject.SetActive(false);
        if (isPrimaryMachine)
        {
            gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Runs on every activation, including the one PostRootInit triggers; before Init it does
    /// nothing because Machine and Root are not usable yet.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();

        if (this.Initialized)
        {
            bool isPrimaryMachine = Machine.Config.MachineCategory != MachineConfig.MACHINE_TYPE_FREE_SPIN && Machine.Config.MachineCategory != MachineConfig.MACHINE_TYPE_BONUS;
            var machineEvent = GameEventManager.Instance.GetActiveBonusMachineEvent(Machine.Config.Name, isPrimaryMachine);
            var basicFeatureUI = Root.UI.CurrentSlotMachineUI.BasicFeatureUI;
            // The basic feature UI is shown and reset only while an active bonus event exists for
            // this machine; otherwise it is hidden.
            if (basicFeatureUI != null)
            {
                var root = FindObjectOfType<SimpleMachineRoot>();

                if (machineEvent != null)
                {
                    basicFeatureUI.gameObject.SetActive(true);
                    basicFeatureUI.Reset();
                }
                else
                {
                    basicFeatureUI.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Resets every reel before a new spin so no sticky reel effects carry over.
    /// </summary>
    public override void PrepForSpin()
    {
        // Clear any sticky reel VFX
        for (int i = 0; i < this.Reels.Count; i++)
        {
            this.Reels[i].ResetReel();
        }
    }

    /// <summary>
    /// Entry point for a spin result: it updates the state that later steps read, builds the whole
    /// operation queue, starts it, and then updates the respin counter dialog.
    /// </summary>
    public override void DoSpin(FeatureActionResult spin)
    {
        // A spin with any entry in Winnings counts as a win here, whether or not it awards
        // credits.
        if (spin.Spin.Result.Winnings.Count > 0)
        {
            lastSpinWasWin = true;
        }
        else
        {
            lastSpinWasWin = false;
        }

        // Must come before BuildQueue, because the rewind-stop handler used during replays reads
        // this list to tint symbols.
        FindWinningSymbolsWithPosition(spin.Spin.Result.Winnings);

        if(Machine.Config.StickyWinningReset)
        {
            Root.UI.CurrentSlotMachineUI.UpdateWinText(0);
        }

        // Stored before BuildQueue because the pre-spin, post-spin and locked-reel builders read
        // LastSpinResult instead of their parameter.
        LastSpinResult = spin;

        // Free spin and bonus machines add up their credits so the total can be reported when play
        // returns to the primary machine.
        if (!LastSpinResult.IsPrimaryMachine)
        {
            FeatureTotal += LastSpinResult.Spin.GetCreditsAwarded();
        }

        if (Paylines != null)
        {
            Paylines.HideAllLines();
        }

        // Drops any leftover background operations from the previous spin before new ones are
        // queued.
        OperationQueue.ClearBackgroundQueue();

        BuildQueue(LastSpinResult, spin.ForceTransition);

        OperationQueue.Execute(false);

        // Runs right after the queue is started, using the buff state as it is at that point.
        CheckRespinDialog();
    }

    /// <summary>
    /// Queues the resets that run before the reels move: hiding the last win, clearing the flush,
    /// effect and animation state, making every symbol visible again, and preparing any basic bonus
    /// feature.
    /// </summary>
    private void PreSpinFeatureOperationQueue(FeatureActionResult spin)
    {
        // Old wins are hidden only on the primary machine, when the spin does not change machine
        // and no locked-reel buff is active.
        if (spin.IsPrimaryMachine && spin.ChangedMachine == null && !LockedReelsFeature())
        {
            OperationQueue.Push(new HideWinsOperation(this, false) { Delayed = true });
        }

        // The respin display is hidden only when the user has no locked reels for this machine.
        if (UserManager.Instance.User.BuffManager.GetLockedReels(Machine.Config.Name, null).Length <= 0)
        {
            OperationQueue.Append(new HideRespinOperation(this));
        }

        OperationQueue.Push(new ResetPaylineInfoText(this));
        OperationQueue.Push(new UpdateExpOperation(this));
        OperationQueue.Push(new ShowStickyWildOperation(this));
        OperationQueue.Push(new ShowExpandingWildOperation(this));
        // Clearing comes before calculating, so FinalFlushSpawnData holds only this spin's data
        // when the flush is next shown.
        OperationQueue.Push(new ClearFlushVFXOperation(this, SymbolVFXInstances, FinalFlushSpawnData));
        OperationQueue.Push(new CalculateFlushVFXOperation(this, LastSpinResult.Spin, FinalFlushSpawnData));
        OperationQueue.Push(new ClearVFXInstanceOperation(this, MissionCollectVFXInstances));
        OperationQueue.Push(new ClearWildBurstVFXInstanceOperation(this));
        OperationQueue.Push(new ClearReelAnimationOperation(this));
        OperationQueue.Push(new SetAllSymbolsVisibleOperation(this));

        if (LastSpinResult.Spin.Result.HasBasicBonusFeatureActivity())
        {
            OperationQueue.Push(new PrespinBasicFeatureOperation(this, LastSpinResult.Spin));
        }
    }

    /// <summary>
    /// Queues tinting the reels white, spinning them, the wait before the first stop, hype and wild
    /// burst effects, then the stop with its curve and callback. A mastery display is added last
    /// when the spin raised mastery.
    /// </summary>
    protected virtual void BuildSpinAndStopQueue(FeatureActionResult spin)
    {
        OperationQueue.Push(new TintReelsOperation(this, Color.white));
        // Reel sounds are muted on non-primary machines; OnReelSpin is the per-reel hook
        // subclasses can override.
        OperationQueue.Push(new SpinAllReelsOperation(this, SpinReelsSpeed, SpinAcceleration, SpinDelayBetweenReels)
        {
            DisableSound = !spin.IsPrimaryMachine,
            OnReelSpun = OnReelSpin
        });
        OperationQueue.Push(new WaitOperation(Machine.Config.SpinTimeBeforeFirstStop, true));
        OperationQueue.Push(new ShowHypeOperation(this));
        // Only the first wild burst mechanic of the spin is passed on; the cast yields null when
        // there is none.
        OperationQueue.Push(new ShowWildBurstOperation(this, spin.Spin.Result.DisplayMechanics.FirstOrDefault(d => d is WildBurstDisplayMechanic) as WildBurstDisplayMechanic));
        // The handler is removed before it is added again, so each reel holds one subscription no
        // matter how many spins ran; running it as a queued step makes the change happen when the
        // queue reaches it.
        OperationQueue.Push(new LambdaOperation(() => {
            for (int i = 0; i < Reels.Count; ++i)
            {
                Reels[i].OnReelStopped -= OnReelStopped;
                Reels[i].OnReelStopped += OnReelStopped;
            }
        }));

        if (LastSpinResult.Spin.Result.HasBasicBonusFeatureActivity())
        {
            OperationQueue.Push(new PrestopBasicFeatureOperation(this, LastSpinResult.Spin));
        }

        // reel stops lazily
        OperationQueue.Push(new StopAllReelsOperation(this, Machine.Config.SpinTimeBetweenEachStop)
        {
            StopCurve = ReelStopCurve,
            OnReelsStopped = OnReelsStopped
        });
        if (spin.UpdatedMastery)
        {
            OperationQueue.Push(new ShowMasteryOperation(this, spin.NewMasteryLevel));
        }
    }

    /// <summary>
    /// Queues what plays after the reels stop: sliding, mystery reveals, basic feature outcomes,
    /// break chain, missions, racing, locked-reel effects and the reel animation, which is told
    /// whether any credits were won.
    /// </summary>
    private void PostSpinFeatureOperationQueue(FeatureActionResult spin)
    {
        // One non-zero shift is enough: for example, shifts of 0, 0 and 2 queue one
        // SlidingSymbolOperation that gets the whole shift list.
        var hasShifts = false;
        foreach (var shift in spin.Spin.Result.PositionShifts)
        {
            if (shift != 0)
            {
                hasShifts = true;
                break;
            }
        }

        if (hasShifts) {
            OperationQueue.Push(new SlidingSymbolOperation(this, spin.Spin.Result.PositionShifts));
        }

        if (LastSpinResult.Spin.Result.MysteryReveal != null)
        {
            OperationQueue.Push(new ShowMysteryReveal(this, LastSpinResult.Spin));
        }

        // With basic feature activity the feature is always shown, then played when at least one
        // feature was won and lost otherwise.
        if (LastSpinResult.Spin.Result.HasBasicBonusFeatureActivity())
        {
            OperationQueue.Push(new ShowBasicFeatureOperation(this, LastSpinResult.Spin));
            if (LastSpinResult.Spin.Result.ActiveFeaturesWon.Count > 0)
            {
                OperationQueue.Push(new PlayBasicFeatureOperation(this, LastSpinResult.Spin));
            }
            else
            {
                OperationQueue.Push(new LoseBasicFeatureOperation(this, LastSpinResult.Spin));
            }
        }

        OperationQueue.Push(new ShowBreakChainOperation(this));

        OperationQueue.Push(new MissionOnSpinResultOperation(this, Root.Logic, spin.Spin, UserManager.Instance.User));

        OperationQueue.Push(new ShowRacingOperation(this));
        OperationQueue.Push(new ShowRacingReachedGoalOperation(this));

        OperationQueue.Push(new ShowLockedReelVFXOperation(this));
        OperationQueue.Push(new ShowReelAnimationOperation(this, LastSpinResult.Spin.GetCreditsAwarded() > 0));
    }

    public virtual void OnReelSpin(SimpleReelView reelView)
    {
    }

    public virtual void OnReelStopped(SimpleReelView reelView)
    {
    }

    /// <summary>
    /// Queues a step that, when it runs, records the bet with the machine event manager and pays
    /// any machine event resource won straight into the user's resources. Names and bets come from
    /// the primary machine even when this view belongs to a secondary machine.
    /// </summary>
    private void SetupMachineEventManager(FeatureActionResult spin)
    {
        OperationQueue.Push(
            new LambdaOperation(delegate
            {
                string machineName = spin.PrimaryMachine.Config.Name;

                MachineEventManager.Instance.AttemptBet(machineName, spin.Spin.BetAmount);

                // A new System.Random is made for each call and passed in for the roll.
                Winning machineEventWin = MachineEventManager.Instance.GetMachineEventResourceWinning(spin.PrimaryMachine.Config.Name, spin.Spin.BetAmount, new System.Random());
                if (machineEventWin != null)
                {
                    UserManager.Instance.User.UpdateResource(new Resource { Name = machineEventWin.Payout.RewardType, Count = machineEventWin.Payout.Amount });
                    MachineEventManager.Instance.SpinWin(spin.PrimaryMachine.Config.Name, null, true);
                }

                MachineEventManager.Instance.TriggerBonusAttempt(machineName, null);
            })
        );
    }

    /// <summary>
    /// Returns true if machine has multiple lines.
    /// </summary>
    /// <returns></returns>
    public bool IsMultiLine()
    {
        // One configured payline counts as single-line; two or more count as multi-line.
        bool isMultilineMachine = Machine.Config.Paylines.Count > 1;

        return isMultilineMachine;
    }

#region Queue Building Methods
    /// <summary>
    /// Builds the whole queue for one spin in a fixed order. Pre-spin, machine event, spin and
    /// stop, and post-spin steps come first. Then come jackpot queues, the win display or
    /// locked-reel flow, then either a machine transition or retriggers, respins, replays and user
    /// prompts. Sticky respin button states, tournament posting, autospin handling, mission
    /// completion and a music fade close the queue.
    /// </summary>
    protected virtual void BuildQueue(FeatureActionResult spin, bool forceTransition = false)
    {
        this.PreSpinFeatureOperationQueue(spin);
        this.SetupMachineEventManager(spin);

        this.BuildSpinAndStopQueue(spin);

        PostSpinFeatureOperationQueue(spin);

        WinningProgressiveJackpot prestigeJackpotWin = null;
        int winningsAwardingCredits = 0;
        // Each progressive jackpot winning builds its own drain queue, and prestigeJackpotWin ends
        // up holding the last one found. Each WinningJackpot entry queues the multi-scatter
        // display once more.
        foreach (var w in LastSpinResult.Spin.Result.Winnings)
        {
            if (w is WinningProgressiveJackpot && Root.IsProgressive)
            {
                prestigeJackpotWin = w as WinningProgressiveJackpot;
                StatsManager.Instance.LogEvent("ProgressiveJackpotWin", new Dictionary<string, object> { { "JackpotTier", prestigeJackpotWin.JackPotTier }, { "Machine", Root.GetMachineName() }, { "Amount", prestigeJackpotWin.Payout.Amount } });

                BuildJackpotWinQueue(prestigeJackpotWin);
            }

            if (w is WinningJackpot)
            {
                BuildMultiScatterJackpotWinQueue(spin);
            }

            if (w.Payout.IsCredits)
            {
                winningsAwardingCredits++;
            }
        }

        bool isMultilineMachine = Machine.Config.Paylines.Count > 1;

        // Number of replays this spin grants; any value of 1 or more moves the win display into
        // the replay sequence below.
        double replays = spin.Spin.Result.ReplayCount;

        // Both win operations are created up front because their ShouldShow values decide which
        // branch below runs and whether paylines are shown on a transition.
        ShowBigWinOperation showBigWin = new ShowBigWinOperation(this, prestigeJackpotWin);
        var randomWildMultiplierFeatureView = gameObject.GetComponent<RandomWildMultiplierFeatureView>(); 
        ShowStandardWinOperation showStandardWin = new ShowStandardWinOperation(this, prestigeJackpotWin, false);

        var randomWildMultiplierDisplayMechanic = spin.Spin.Result.DisplayMechanics.FirstOrDefault(d => d is RandomWildMultiplierDisplayMechanic) as RandomWildMultiplierDisplayMechanic;

        
        bool isMultiLine = isMultilineMachine;
        LineCycleSeconds = LineCycleSecondsNormal;
        // Turbo mode shows all lines without cycling and uses the shorter cycle time for this spin
        // only; the next normal spin restores the Start value.
        if(Root.IsTurboModeEnabled())
        {
            isMultiLine = false;
            LineCycleSeconds = LineCycleSecondsTurbo;
        }
        // An active locked-reel buff, including one with zero turns left, hands the whole win
        // display to DoLockedReelOperations.
        if (LockedReelsFeature())
        {
            DoLockedReelOperations(isMultilineMachine);
        }
        else if ((showBigWin.ShouldShow || showStandardWin.ShouldShow) && replays < 1)
        {
            float pauseTime = 0;
            float winTime = 0;

            List<Engine.Winning> winnings = spin.Spin.Result.Winnings;
            OperationQueue.Push(new ShowPaylinesOperation(this, Machine.Config.Paylines)
            {
                CycleLines = isMultiLine,
                CycleTimeSeconds = LineCycleSeconds,
                WaitSeconds = LineCycleSeconds,
                Skippable = false,
            });
            if (showBigWin.ShouldShow)
            {
                OperationQueue.Push(showBigWin);
                winTime = showBigWin.AnimationDuration;
                if (prestigeJackpotWin != null)
                {
                    // With a progressive jackpot the rollup covers only the non-jackpot credits.
                    // For example, 1500 credits awarded with a 1000 jackpot leaves 500 here, while
                    // the jackpot drain queue handles the other 1000.
                    OperationQueue.Append(new ShowWinsOperation(this, showBigWin.AnimationDuration, LastSpinResult.Spin.GetCreditsAwarded() - prestigeJackpotWin.Payout.Amount, spin.IsPrimaryMachine, false, true));
                }
                else if (randomWildMultiplierFeatureView != null && randomWildMultiplierDisplayMechanic != null && randomWildMultiplierDisplayMechanic.IsActiveInSpin)
                {
                    // Waits through the multiplier feature's start and end delays before the
                    // rollup is added.
                    OperationQueue.Push(new WaitOperation(randomWildMultiplierFeatureView.StartDelay + randomWildMultiplierFeatureView.EndDelay, true));
                    OperationQueue.Append(new ShowWinsOperation(this, 2f, 0d, false, false, true));
                }
                else if (UXData != null && UXData.VariableWinSpeed)
                {
                    // Win multiple is credits awarded divided by bet: for example, 5000 at a bet
                    // of 100 gives 50, and only multiples at or above MegaWinThreshold get the
                    // rollup time computed below.
                    if (LastSpinResult.Spin.GetCreditsAwarded() / LastSpinResult.Spin.BetAmount >= Machine.Config.MegaWinThreshold)
                    {
                        float rollupSeconds = BaseMachineSpecificUI.GetRollupSecondsForMultiplier(LastSpinResult.Spin.GetCreditsAwarded() / LastSpinResult.Spin.BetAmount, Machine.Config);
                        // A zero from the lookup falls back to 60% of the big win animation, so a
                        // 5 second animation gives a 3 second rollup; the animation's
                        // CreditAmountTarget start delay is then added on top.
                        if (rollupSeconds == 0f)
                        {
                            rollupSeconds = showBigWin.AnimationDuration * 0.6F;
                        }
                        if(showBigWin.AnimationToUse != null && showBigWin.AnimationToUse.Prefab != null)
                        {
                            var creditAmountTarget = showBigWin.AnimationToUse.Prefab.GetComponent<CreditAmountTarget>();
                            if (creditAmountTarget != null)
                            {
                                rollupSeconds += creditAmountTarget.StartRollupDelay;
                            }
                        }
                        OperationQueue.Append(new ShowWinsOperation(this, rollupSeconds, 0, spin.IsPrimaryMachine, false, true));
                    }
                    else if (IsSecondaryMachine() || IsOldRespinTech())
                    {
                        OperationQueue.Append(new ShowWinsOperation(this, showBigWin.AnimationDuration, 0, false, true, true));
                    }
                    else
                    {
                        OperationQueue.Append(new ShowWinsOperation(this, showBigWin.AnimationDuration, 0, spin.IsPrimaryMachine, true, true));
                    }
                }
                else
                {
                    OperationQueue.Append(new ShowWinsOperation(this, 0, 0, spin.IsPrimaryMachine, true, true));
                }

                if (this.UXData != null)
                {
                    if (this.UXData.SpinBigWinPause > 0)
                        pauseTime = this.UXData.SpinBigWinPause;
                }
            }
            else if (showStandardWin.ShouldShow)
            {
                // When the spin changes machine and SkipWinAnimationBetweenMachines is set, the
                // animation is left out and winTime stays 0, but the ShowWinsOperation below is
                // still added.
                if (spin.ChangedMachine != null)
                {
                    if (!SkipWinAnimationBetweenMachines)
                    {
                        OperationQueue.Push(showStandardWin);
                        winTime = showStandardWin.DurationSeconds;
                    }
                }
                else
                {
                    OperationQueue.Push(showStandardWin);
                    winTime = showStandardWin.DurationSeconds;
                }

                if (randomWildMultiplierFeatureView != null && randomWildMultiplierDisplayMechanic != null && randomWildMultiplierDisplayMechanic.IsActiveInSpin)
                {
                    OperationQueue.Push(new WaitOperation(randomWildMultiplierFeatureView.StartDelay + randomWildMultiplierFeatureView.EndDelay, true));
                    OperationQueue.Append(new ShowWinsOperation(this, 2f, 0d, false, false, false));
                }
                else if (IsSecondaryMachine() || IsOldRespinTech())
                {
                    OperationQueue.Append(new ShowWinsOperation(this, 0, 0, false, false, false));
                }
                else
                {
                    OperationQueue.Append(new ShowWinsOperation(this, 0, 0, true, false, false));
                }

                if (this.UXData != null)
                {
                    if (this.UXData.SpinStandardWinPause > 0)
                        pauseTime = this.UXData.SpinStandardWinPause;
                }
            }

            // The root's extra pause is added to the UX pause: for example, a 1.5 second standard
            // win pause plus 0.5 gives a 2 second wait before credits complete.
            if (Root.AdditionalWinPauseTime > 0f)
                pauseTime += Root.AdditionalWinPauseTime;

            OperationQueue.Append(new ShowRandomWildMultiplierOperation(this, randomWildMultiplierDisplayMechanic));

            // A UI with its own win animation adds its own steps with the pause time; otherwise
            // the default credit display, wait and completion steps are queued.
            if (!Root.UI.CurrentSlotMachineUI.HasSpecificWinAnimation())
            {
                OperationQueue.Append(new ShowCreditsOperation(this, 0, 0));
                OperationQueue.Push(new WaitOperation(pauseTime, false));
                OperationQueue.Push(new CompleteCreditsOperation(this));
                OperationQueue.Push(new CompleteWinsOperation(this));
            }
            else
            {
                Root.UI.CurrentSlotMachineUI.AddWinAnimationToQueue(this, OperationQueue, pauseTime);
            }
        }
        else
        {
            if (UXData != null)
            {
                // A loss only waits when UX data sets a positive loss pause.
                if (UXData.SpinLossPause > 0)
                    OperationQueue.Append(new WaitOperation(UXData.SpinLossPause, false));
            }
        }

        // forceTransition leads into the transition steps even when the result names no changed
        // machine.
        if (spin.ChangedMachine != null || forceTransition)
        {
            // When no win was displayed and play is moving away from the primary machine, an empty
            // win step is still queued.
            if (!showBigWin.ShouldShow && !showStandardWin.ShouldShow && spin.ChangedMachine != spin.PrimaryMachine)
            {
                OperationQueue.Push(new ShowWinsOperation(this, 0, 0, true));
            }
            if (!showBigWin.ShouldShow && !showStandardWin.ShouldShow)
            {
                // Entering a bonus machine shows the paylines once, without the cycling settings,
                // for 1 second; any other change appends cycling lines with a 3 second wait. These
                // paylines are queued only when no win was shown above.
                if (spin.ChangedMachine != null && spin.ChangedMachine.GetMachineIdentifier() == MachineConfig.MACHINE_TYPE_BONUS)
                {
                    OperationQueue.Push(new ShowPaylinesOperation(this, Machine.Config.Paylines)
                    {
                        RunInBackground = false,
                        WaitSeconds = 1f,
                        Skippable = true,
                        ShowPaylineAnimations = ShowPaylineAnimations
                    });
                }
                else
                {
                    OperationQueue.Append(new ShowPaylinesOperation(this, Machine.Config.Paylines)
                    {
                        CycleLines = isMultiLine,
                        CycleTimeSeconds = LineCycleSeconds,
                        WaitSeconds = 3f,
                        Skippable = true,
                        ShowPaylineAnimations = ShowPaylineAnimations
                    });
                }
            }
            OperationQueue.Push(new ClearWildBurstVFXInstanceOperation(this));

            // Moving to any machine other than the primary one uses the enter transition; moving
            // back to the primary one uses the exit transition.
            if(spin.ChangedMachine != spin.PrimaryMachine)
            {
                TransitionIntoSecondaryMachine(spin);
            }
            else
            {
                TransitionInToPrimaryMachine(spin);
            }
        }
        else
        {
            // Retriggers are free games won in the machine's own bet resource; the count is stored
            // as a user resource before the retrigger transition is queued.
            double retriggerAmount = this.GetRetriggerCount();
            if (retriggerAmount > 0)
            {
                UserManager.Instance.User.SetResource("RetriggerAmount", retriggerAmount);
                OperationQueue.Push(new ShowTransitionOperation(Root.FindTransition("Retrigger" + Machine.GetMachineIdentifier(), true)));
            }

            if (UserManager.Instance.User.BuffManager.GetLockedReels(Machine.Config.Name, null).Length > 0)
            {
                OperationQueue.Push(new ShowRespinOperation(this));
            }

            // Each replay is a separate spin and stop with its own win display; the rewind handler
            // is added first so symbols are re-highlighted as reels stop, and removed once the
            // replays finish.
            if (replays >= 1)
            {
                OperationQueue.Push(new ShowReplayWinOperation(this, true, Convert.ToInt32(replays)));
                OperationQueue.Push(new ShowBetButtonStateOperation(this, false));

                OperationQueue.Push(new LambdaOperation(() => {
                    for (int i = 0; i < Reels.Count; ++i)
                    {
                        Reels[i].OnReelStopped += OnRewindReelStopped;
                    }
                }));

                // ReplayCount 2 queues two full spin, stop and win cycles before the credits and
                // paylines are shown.
                for (int x = 0; x < replays; x++)
                {
                    OperationQueue.Push(new SetSpinButtonStateOperation(this, null, string.Empty, false));
                    OperationQueue.Push(new ShowReplayOperation(this, false));
                    OperationQueue.Push(new WaitOperation(1.5F, true));
                    OperationQueue.Push(new ShowReplayOperation(this, true));
                    OperationQueue.Push(new SetSpinButtonStateOperation(this, null, string.Empty, true));
                    OperationQueue.Push(new SpinAllReelsOperation(this, SpinReelsSpeed, SpinAcceleration, SpinDelayBetweenReels)
                    {
                        DisableSound = !spin.IsPrimaryMachine
                    });
                    OperationQueue.Push(new WaitOperation(Machine.Config.SpinTimeBeforeFirstStop, true));
                    OperationQueue.Push(new StopAllReelsOperation(this, Machine.Config.SpinTimeBetweenEachStop));
                    OperationQueue.Push(new ShowReplayWinOperation(this, true, Convert.ToInt32(replays)));
                    OperationQueue.Push(new WaitOperation(1f, true));
                }
                if (showBigWin.ShouldShow)
                {
                    OperationQueue.Push(showBigWin);
                }
                OperationQueue.Push(new ShowCreditsOperation(this, 0, 0));
                OperationQueue.Append(new ShowPaylinesOperation(this, Machine.Config.Paylines)
                {
                    CycleLines = isMultiLine,
                    CycleTimeSeconds = LineCycleSeconds,
                    Skippable = true,
                    ShowPaylineAnimations = ShowPaylineAnimations
                });
                OperationQueue.Push(new ShowBetButtonStateOperation(this, true));
                OperationQueue.Push(new CompleteCreditsOperation(this));
                OperationQueue.Push(new CompleteWinsOperation(this));

                OperationQueue.Push(new LambdaOperation(() => {
                    for (int i = 0; i < Reels.Count; ++i)
                    {
                        Reels[i].OnReelStopped -= OnRewindReelStopped;
                    }
                }));
            }

            if (spin.IsPrimaryMachine)
            {
                
                // The level-up step is queued only when its own check says it should show.
                var levelUpOp = new ShowLevelUpOperation(this);
                if (levelUpOp.ShouldShow)
                {
                    OperationQueue.Push(levelUpOp);
                }

                OperationQueue.Push(new DropRocketCardOperation(this, spin.Spin, UserManager.Instance.User));
            }

            // Challenge, special offer and rate-app prompts are skipped on secondary machines and
            // while locked reels remain.
            if(!IsSecondaryMachine() && UserManager.Instance.User.BuffManager.GetLockedReels(Machine.Config.Name, Machine.Config.MachineType).Length <= 0)
            {
                OperationQueue.Push(new ChallengeOnSpinResultOperation(this, spin.Spin, UserManager.Instance.User));
                OperationQueue.Push(new SpecialOfferOnSpinResultOperation(this, UserManager.Instance.User));
                OperationQueue.Push(new RateAppOnSpinResultOperation(this, UserManager.Instance.User));
            }
        }
        
        // Enable Spin Button after respin animation finishes
        // Disable Spin Button while respin has spins left and spin button was not the last spin
        if (Machine.Config.StickyPattern == "MultiStickyRespin" || Machine.Config.StickyPattern == "ReelRespin")
        {
            OperationQueue.Push(new ShowBetButtonStateOperation(this, true));
            var lockedReels = UserManager.Instance.User.BuffManager.GetLockedReels(Machine.Config.Name, Machine.Config.MachineType);
            if (lockedReels.Length > 0)
            {
                OperationQueue.Push(new ShowBetButtonStateOperation(this, false));

                if (spin.Spin.Result.IsLockedReelsLastSpin)
                {
                    OperationQueue.Push(new ShowBetButtonStateOperation(this, true));
                }
            }
        }

        // Post tournament results
        OperationQueue.Push(
            new LambdaOperation(delegate
            {
                RTTournamentManager.Instance.TryPostResults(spin.Spin);
            })
        );

        // Runs at the end of the queue: the classic spin button in autospin or slow spin state
        // starts the next autospin, and any open blocking dialog stops autospin unless the spin
        // won a resource named "Bonus".
        OperationQueue.Push(
            new LambdaOperation(delegate
            {
                if (Root.UI.CurrentSlotMachineUI is ClassicMachineSpecificUI)
                {
                    ClassicMachineSpecificUI classicMachine = (ClassicMachineSpecificUI)Root.UI.CurrentSlotMachineUI;
                    if(classicMachine.SpinImageButton != null)
                    { 
                        if (classicMachine.SpinImageButton.State == (int)ClassicSpinButtonUI.States.Autospin
                            || classicMachine.SpinImageButton.State == (int)ClassicSpinButtonUI.States.SlowSpin) // This handles autospin and slow spins automatically
                        {
                            Root.StartAutospin();
                        }
                    }
                }
                // Stop autospin on spins
                foreach (var dialog in Root.UI.DialogManager.GetCurrentDialogs())
                {
                    if (dialog.blockingDialog)
                    {
                        List<Resource> wins = LastSpinResult.Spin.AllWinnings();
                        var bonus = wins.FirstOrDefault(win => win.Name == "Bonus");
                        if (bonus == null)
                        {
                            Root.StopAutospin();
                        }
                    }
                }
            })
        );

        OperationQueue.Push(new MissionOnCompletionOperation(this, Root.Logic, UserManager.Instance.User));
        
        OperationQueue.Push(new FadeOutCurrentMachineMusicOperation(this));
    }
#endregion

    /// <summary>
    /// These two sticky patterns take the secondary-machine style win rollup in BuildQueue.
    /// </summary>
    private bool IsOldRespinTech()
    {
        return Machine.Config.StickyPattern == "MultiStickyRespin" || Machine.Config.StickyPattern == "ReelRespin";
    }

    /// <summary>
    /// Queues the switch into a free spin, bonus or progressive machine. The transition is looked
    /// up as "Enter" plus the target's identifier, or "EnterProgressive" when the target view is
    /// progressive.
    /// </summary>
    private void TransitionIntoSecondaryMachine(FeatureActionResult spin)
    {
        // The feature total starts from 0 for the new machine, before DoSpin adds that machine's
        // spins to it.
        this.FeatureTotal = 0.0;
        this.TrackEnterBonus(spin.ChangedMachine);
        String action = spin.ChangedMachine.GetMachineIdentifier();
        var machineViewForMachine = Root.GetMachineViewForMachine(spin.ChangedMachine);
        if (machineViewForMachine != null && machineViewForMachine.IsProgressive)
        {
            action = "Progressive";
        }

        OperationQueue.Push(new ShowBetButtonStateOperation(this, false));
        if (!KeepWinDisplayBetweenMultipleMachines)
        {
            OperationQueue.Push(new ResetWinAmountOperation(this));
        }

        OperationQueue.Push(new ResetWinAmountMinimalOpeartion(this));
        OperationQueue.Push(new ShowTransitionOperation(Root.FindTransition("Enter" + action, true)));
        // Music switches to the current view's track and mixer, passing 3 seconds to the music
        // operation.
        OperationQueue.Push(new ChangeMusicOperation(this, spin.CurrentView.GetCurrentMusic(), 3f, spin.CurrentView.GetCurrentMusicMixer()));
    }

    /// <summary>
    /// Queues the return to the primary machine. The collected feature total is handed to
    /// FinalizeExitBonus before it is reset, so that order must stay.
    /// </summary>
    private void TransitionInToPrimaryMachine(FeatureActionResult spin)
    {
        this.FinalizeExitBonus(FeatureTotal, false);
        Root.UI.UnsetAutoSpin();
        this.FeatureTotal = 0.0;

        // The exit transition is named after the machine being left, for example "ExitProgressive"
        // when that machine's view is progressive.
        String action = spin.PreviousMachine.GetMachineIdentifier();
        var machineViewForMachine = Root.GetMachineViewForMachine(spin.PreviousMachine);
        if (machineViewForMachine != null && machineViewForMachine.IsProgressive)
        {
            action = "Progressive";
        }

        OperationQueue.Push(new ShowTransitionOperation(Root.FindTransition("Exit" + action, true), this, true));         
        OperationQueue.Push(new ClearStickyWildOperation(this));
        OperationQueue.Push(new ChangeMusicOperation(this, spin.CurrentView.GetCurrentMusic(), 3f, spin.CurrentView.GetCurrentMusicMixer()));
        OperationQueue.Push(new SetSpinButtonStateOperation(this, null, "0", true));
        OperationQueue.Push(new ShowBetButtonStateOperation(this, true));
        OperationQueue.Push(new ShowLevelUpOperation(this));
        // Mission completion is reported against the main machine view rather than this one.
        OperationQueue.Push(new MissionOnCompletionOperation(Root.MainMachineView, Root.Logic, UserManager.Instance.User));
    }

    /// <summary>
    /// Subscribed only during replays, so each stopped reel re-applies the win highlight from
    /// WinningSymbolsWithPosition.
    /// </summary>
    private void OnRewindReelStopped(SimpleReelView reelView)
    {
        UpdateWinningHighlight();
    }

    /// <summary>
    /// Returns null for a column outside Reels or a negative row; rows above the visible range are
    /// left to the reel's own lookup, and an empty slot also gives null.
    /// </summary>
    public Engine.Symbol GetSymbol(int x, int y)
    {
        if (x < 0 || x >= Reels.Count)
        {
            return null;
        }
        if (y < 0)
        {
            return null;
        }

        SimpleSymbol symbol = Reels[x].GetSymbolAtIndex(y);
        if (symbol == null)
        {
            return null;
        }
        return symbol.Symbol;
    }

    /// <summary>
    /// Calls the callback for each visible symbol whose mask entry is true. The mask must have one
    /// entry per reel, or nothing runs; rows go up to the config's VisibleSymbolsPerReel.
    /// </summary>
    public void MaskSymbols(MachineMask mask, Action<SimpleSymbol> callback)
    {
        if (mask.Count != Reels.Count)
        {
            Debug.LogError(String.Format("MachineMask reel count does not match the config. Mask has {0} Config has {1}", mask.Count, Reels.Count));
            return;
        }

        for (int n = 0; n < Reels.Count; ++n)
        {
            for (int i = 0; i < Machine.Config.VisibleSymbolsPerReel; ++i)
            {
                // A mask column shorter than the visible row count logs an error and stops that
                // reel only; later reels are still processed.
                if (i >= mask[n].Count)
                {
                    Debug.LogError(String.Format("Failed to set Symbol Mask on reel index {0} for visible index {1}", n, i));
                    break;
                }

                if (mask[n][i])
                {
                    SimpleSymbol symbol = Reels[n].GetSymbolAtIndex(i);
                    if (callback != null && symbol != null)
                    {
                        callback(symbol);
                    }
                }
            }
        }
    }

    protected virtual void OnReelsStopped()
    {
        InitRespinDialog();
    }

    /// <summary>
    /// Queues the progressive jackpot sequence: dialog, drain, win and credit rollups, completion
    /// and reset. Drain time comes from the jackpot visual config and defaults to 10 seconds.
    /// </summary>
    private void BuildJackpotWinQueue(WinningProgressiveJackpot jackpotWin)
    {
        JackpotVisualConfig jackpotVisualConfig = PlatformConstants.GetConfig<JackpotVisualConfig>();
        int drainTime = jackpotVisualConfig != null ? jackpotVisualConfig.JackpotDrainTime : 10;

        OperationQueue.Push(new ShowProgressiveJackpotWinDialogOperation(this));
        OperationQueue.Push(new DrainJackpotOperation(this, drainTime));
        OperationQueue.Append(new ShowWinsOperation(this, drainTime, jackpotWin.Payout.Amount, false, true));
        // Credits roll from the user's balance minus the non-jackpot part of the award: for
        // example, a balance of 12000 with 1500 awarded and a 1000 jackpot starts the roll at
        // 11500.
        OperationQueue.Append(new ShowCreditsOperation(this, drainTime, UserManager.Instance.User.Credits - (LastSpinResult.Spin.GetCreditsAwarded()- jackpotWin.Payout.Amount)));
        OperationQueue.Append(new ShowProgressiveJackpotWinOperation(this, jackpotWin.JackPotTier, drainTime));
        OperationQueue.Push(new CompleteCreditsOperation(this));
        OperationQueue.Push(new CompleteWinsOperation(this));
        OperationQueue.Push(new ResetProgressiveJackpotOperation(this, jackpotWin.JackPotTier));
        OperationQueue.Push(new WaitOperation(1.5f, true));
    }

    /// <summary>
    /// Queues the multi-scatter jackpot display only when the machine config, the spin result and a
    /// view found anywhere in the scene all exist; otherwise it logs which are null and queues
    /// nothing.
    /// </summary>
    private void BuildMultiScatterJackpotWinQueue(FeatureActionResult spin)
    {
        MultiScatterJackpotConfig multiScatterJackpotConfig = Machine.Config.GetMultiScatterJackpotConfigForMachine(Machine.Config.Name);
        MultiScatterJackpotResult multiScatterJackpotResult = spin.Spin.Result.MultiScatterJackpotResult;
        MultiScatterJackpotFeatureView multiScatterJackpotView = UnityEngine.Object.FindObjectOfType<MultiScatterJackpotFeatureView>();

        if (multiScatterJackpotConfig != null && multiScatterJackpotResult != null && multiScatterJackpotView != null)
        {
            OperationQueue.Push(new ShowMultiScatterJackpotWinOperation(this, multiScatterJackpotView, multiScatterJackpotResult, multiScatterJackpotConfig));
        }
        else
        {
            Debug.LogWarning( 
                "One or more of these are null\n" +
                " 1)multiScatterJackpotConfig: " + multiScatterJackpotConfig + 
                " 2)multiScatterJackpotResult: " + multiScatterJackpotResult +
                " 3)multiScatterJackpotView: " + multiScatterJackpotView
            );
        }

    }

    /// <summary>
    /// Opens the respin counter dialog for ReelRespin machines that show the counter, when locked
    /// reels have turns left and no dialog is already open.
    /// </summary>
    private void InitRespinDialog()
    {
        if (Machine.Config.StickyPattern == "ReelRespin" && Machine.Config.ShowRespinCounter)
        {
            int respinCount = 0;
            RespinCounterDialog respinCounterDialog = null;
            var lockedReels = UserManager.Instance.User.BuffManager.GetLockedReels(Machine.Config.Name, Machine.Config.MachineType);
            if (lockedReels.Length > 0)
            {
                // With several locked-reel buffs, the count comes from the last buff in the array.
                foreach (var lockedBuff in lockedReels)
                {
                    respinCount = lockedBuff.TurnsRemaining;
                }
            }

            if(respinCount > 0 && lockedReels.Length > 0 && !IsShowingRespinCounter)
            {
                IsShowingRespinCounter = true;
                RespinCounterDialog = Root.UI.DialogManager.CreateDialog<RespinCounterDialog>("RespinCounterDialog", "DialogPrefabs/");
                RespinCounterDialog.Init(respinCount);
            }
        }
    }

    /// <summary>
    /// Updates or closes the open counter dialog after each spin. With locked reels still present
    /// and zero turns left, it closes once the dialog's own counter reads 0; otherwise it shows the
    /// current count.
    /// </summary>
    private void CheckRespinDialog()
    {
        if (Machine.Config.StickyPattern == "ReelRespin" && Machine.Config.ShowRespinCounter && IsShowingRespinCounter)
        {
            int respinCount = 0;
            RespinCounterDialog respinCounterDialog = null;
            var lockedReels = UserManager.Instance.User.BuffManager.GetLockedReels(Machine.Config.Name, Machine.Config.MachineType);
            if (lockedReels.Length > 0)
            {
                foreach (var lockedBuff in lockedReels)
                {
                    respinCount = lockedBuff.TurnsRemaining;
                }
            }
            
            if(respinCount == 0 && lockedReels.Length > 0)
            {
                if (RespinCounterDialog != null)
                {
                    RespinCounterDialog.SetCounterText(respinCount);
                    if (RespinCounterDialog.getRespinCounter() == 0)
                    {
                        RespinCounterDialog.Close();
                        IsShowingRespinCounter = false;
                    }
                }
            }
            else if( RespinCounterDialog != null && IsShowingRespinCounter)
            { 
                RespinCounterDialog.SetCounterText(respinCount);
            }
        }
    }

    /// <summary>
    /// Initialises every reel with its layout, visible row count, index and sort order, then sets
    /// its starting position. Positions are random when the machine was already played this session
    /// or the config has no start positions; otherwise they come from the config's fixed list.
    /// </summary>
    private void SetupReels()
    {
        var machineConfig = Machine.Config;
        // A prefab whose reel count differs from the config logs an error and leaves every reel
        // uninitialised.
        if (machineConfig.ReelCount != Reels.Count)
        {
            Debug.LogError(String.Format("Reel Config has {0} reels defined but machine prefab has {1}", machineConfig.ReelCount, Reels.Count));
            return;
        }

        int visibleSymbols = machineConfig.VisibleSymbolsPerReel;
        if (VisibleSymbolOverride > 0)
        {
            visibleSymbols = VisibleSymbolOverride;
        }

        if (UserManager.Instance.MachinesPlayedThisSession.Contains(machineConfig.Name) || String.IsNullOrEmpty(machineConfig.ReelStartPositions))
        {
            for (var reelIndex = 0; reelIndex < machineConfig.ReelCount; ++reelIndex)
            {
                Reels[reelIndex].Init(machineConfig.Layout[reelIndex], visibleSymbols, reelIndex, machineConfig, SymbolSortOrderOverride);
                Reels[reelIndex].SetPosition(UnityEngine.Random.Range(0, Reels[reelIndex].ReelSymbols.Count-1));
            }
        }
        else
        {
            string ReelStartPositions = String.Empty;
            string machineExperimentName = Util.GetMachineExperimentName(machineConfig.Name);
            int experimentID = UserManager.Instance.GetExperiment(machineExperimentName);

            // Fixed starts are colon-separated sets, one per machine variant, each a comma list
            // with one index per reel. For example, "13,6,13:1,1,1:2,2,2" with experiment 1 gives
            // "1,1,1".
            string[] reelStarts = machineConfig.ReelStartPositions.Split(':');
            // A set count that differs from MachineVariants only throws when there is more than
            // one variant.
            if (reelStarts.Length != machineConfig.MachineVariants && machineConfig.MachineVariants > 1 )
            {
                throw new Exception("ReelStartPositions need more positions to match the number of ReelLayouts; they should be the same number as MachineVariants, using a colen as the deliminator.  For example, the ReelStartPositions in Machine tab of a machine config file with 3 variants can be: 13,6,13:1,1,1:2,2,2");
            }
            // An experiment id beyond the last set falls back to the first set.
            if (experimentID > reelStarts.Length - 1)
            {
                ReelStartPositions = reelStarts[0];
            }
            else
            {
                ReelStartPositions = reelStarts[experimentID];
            }
            string[] reelSymbols;
            int[] fixedStartArr = null;
            // A selected set of one character or less makes the whole unsplit config string be
            // split by commas instead.
            if (ReelStartPositions.Length > 1)
            {
                reelSymbols = ReelStartPositions.Split(',');
            }
            else
            {
                reelSymbols = machineConfig.ReelStartPositions.Split(',');
            }
            // The chosen list must name one start per reel, or the reels are left uninitialised;
            // each entry must parse as an integer or int.Parse throws.
            if (reelSymbols.Length != machineConfig.ReelCount)
            {
                Debug.LogError(String.Format("Reel Config has {0} reels but starting symbols defines {1}. eg. {2}", machineConfig.ReelCount, reelSymbols.Length, machineConfig.ReelStartPositions));
                return;
            }

            for (var reelIndex = 0; reelIndex < machineConfig.ReelCount; ++reelIndex)
            {
                var reelView = Reels[reelIndex];
                reelView.Init(machineConfig.Layout[reelIndex], visibleSymbols, reelIndex, machineConfig, SymbolSortOrderOverride);
                int reelStart = int.Parse(reelSymbols[reelIndex]);
                reelView.SetPosition(reelStart);
            }
        }
    }

    /// <summary>
    /// Adds up winnings of the last spin whose name matches the bet resource, ignoring case. For
    /// example, with BetResource "FreeSpins", entries of FreeSpins 5 and freespins 3 give 8.
    /// Machines that bet Credits always return 0.
    /// </summary>
    private double GetRetriggerCount()
    {
        double retrigger = 0;

        if (Machine.Config == null)
        {
            return 0;
        }

        if (Machine.Config.BetResource == "Credits")
        {
            return 0;
        }

        if (LastSpinResult == null)
        {
            return 0;
        }

        List<Resource> winnings = LastSpinResult.Spin.AllWinnings();
        foreach (var w in winnings)
        {
            if (w.Name.ToLower() == Machine.Config.BetResource.ToLower())
            {
                retrigger += w.Count;
            }
        }
        return retrigger;
    }

    /// <summary>
    /// The idle callback fires before the base handling of an empty queue.
    /// </summary>
    protected override void OnQueueEmpty()
    {
        if (OnIdle != null)
        {
            OnIdle();
        }
        base.OnQueueEmpty();
    }

    public void ShowHypeObjects(bool visible)
    {
        foreach (var hypeObj in HypeObjects)
        {
            hypeObj.SetActive(visible);
        }
    }

    public virtual void OnShiftComplete(int reelIndex, int offset)
    {
    }

    /// <summary>
    /// Rebuilds the list from scratch on every call, taking the symbols of line and scatter
    /// winnings only; a symbol that appears in two winnings is added twice.
    /// </summary>
    public void FindWinningSymbolsWithPosition(List<Winning> winnings)
    {
        WinningSymbolsWithPosition = new List<SymbolWithPosition>();

        for (int i = 0; i < winnings.Count; i++)
        {
            if (winnings[i] is WinningLine)
            {
                var line = winnings[i] as WinningLine;
                for(int j = 0; j < line.Symbols.Count; j++)
                {
                    WinningSymbolsWithPosition.Add(line.Symbols[j]);
                }
            }
            else if(winnings[i] is WinningScatter)
            {
                var scatter = winnings[i] as WinningScatter;
                for (int j = 0; j < scatter.Symbols.Count; j++)
                {
                    WinningSymbolsWithPosition.Add(scatter.Symbols[j]);
                }
            }
        }
    }

    /// <summary>
    /// Null views are skipped; each tween is kept so it can be killed later.
    /// </summary>
    public void TintOverTime(SimpleSymbol view, Color color, float seconds)
    {
        if (view != null)
        {
            TintTweener.Add(view.SetTintOverTime(color, seconds));
        }
    }

    /// <summary>
    /// Resets every reel's image suffix, then brightens winning symbols and dims the rest. When no
    /// winning symbols are recorded, only the suffix reset happens.
    /// </summary>
    public void UpdateWinningHighlight()
    {
        if (Machine.Config.DisableDimming)
        {
            return;
        }

        bool matchedSymbol = false;
        for (var i = 0; i < Reels.Count; ++i)
        {
            Reels[i].SetSymbolImageSuffix(string.Empty);
            if (this.WinningSymbolsWithPosition.Count > 0)
            {
                for (int j = 0; j < Machine.Config.VisibleSymbolsPerReel; ++j)
                {
                    var symbolView = this.Reels[i].GetSymbolAtIndex(j);
                    if (symbolView != null)
                    {
                        matchedSymbol = false;
                        for (int k = 0; k < this.WinningSymbolsWithPosition.Count; k++)
                        {
                            // A match needs the same symbol name on the same reel; the row is not
                            // compared, so every visible symbol of that name on a winning reel is
                            // brightened. Blank symbols are never brightened and get dimmed.
                            if (WinningSymbolsWithPosition[k].Symbol.Name == symbolView.SymbolName
                                && symbolView.SymbolName != "Blank"
                                && WinningSymbolsWithPosition[k].x == i)
                            {
                                matchedSymbol = true;
                                TintOverTime(symbolView, new Color(1f, 1f, 1f), this.TintTweenTime);
                            }
                        }
                        if (!matchedSymbol)
                        {
                            // Non-matching visible symbols fade to 30% brightness over
                            // TintTweenTime.
                            TintOverTime(symbolView, new Color(0.3f, 0.3f, 0.3f), this.TintTweenTime);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Stops every tween started by TintOverTime and empties the list; the count is read once
    /// before the loop.
    /// </summary>
    public void KillSymbolTintTweens()
    {
        if (TintTweener != null)
        {
            int count = TintTweener.Count;
            for (int i = 0; i < count; i++)
            {
                TintTweener[i].Kill();
            }
            TintTweener.Clear();
        }
    }

    /// <summary>
    /// True when this exact view is the View of one of the root's secondary machines.
    /// </summary>
    public bool IsSecondaryMachine()
    {
        bool retval = false;
        foreach (var secondaryMachine in Root.SecondaryMachines)
        {
            if (secondaryMachine.View == this)
            {
                return true;
            }
        }
        return retval;
    }

    public virtual void UpdateFreespinCount(int count)
    {
        Root.UI.CurrentSlotMachineUI.SetSpinButtonState("freespin", count.ToString());
    }

    /// <summary>
    /// Fades every symbol view each reel returns, skipping Blank, to the FadeAmount grey; nothing
    /// happens when the config disables dimming.
    /// </summary>
    public void FadeAllSymbols()
    {
        if (Machine.Config.DisableDimming)
        {
            return;
        }

        for (var i = 0; i < Reels.Count; ++i)
        {
            List<SimpleSymbol> view = Reels[i].GetSymbolViews();
            for (int j = 0; j < view.Count; ++j)
            {
                var symbolView = view[j];
                if (symbolView != null && symbolView.Symbol.Name != "Blank")
                {
                    TintOverTime(symbolView, new Color(FadeAmount, FadeAmount, FadeAmount), TintTweenTime);
                }
            }
        }
    }

    /// <summary>
    /// The machine's own text is updated even with an empty string, while the classic bottom UI
    /// only takes non-empty text on an active, non-secondary machine.
    /// </summary>
    public void UpdatePaylineText(string text)
    {
        if (PaylineText != null)
        {
            PaylineText.text = text;
        }

        if (Root.UI.CurrentSlotMachineUI is ClassicMachineSpecificUI && !IsSecondaryMachine() && gameObject.activeSelf)
        {
            var ui = (ClassicMachineSpecificUI)Root.UI.CurrentSlotMachineUI;
            if (ui.BottomUIOverride != null && !string.IsNullOrEmpty(text))
            {
                ui.BottomUIOverride.UpdateInfoText(text);
            }
        }
    }

    /// <summary>
    /// True when the machine has the locked reels feature and the user holds a buff with zero or
    /// more turns remaining, so a buff on its last count still counts as active.
    /// </summary>
    public bool LockedReelsFeature()
    {
        LockedReelsFeature lockedReelsFeature = Machine.GetFeature<LockedReelsFeature>();
        if (lockedReelsFeature != null)
        {
            IList<LockedReelBuff> lockedReelBuffs = lockedReelsFeature.GetLockedReelBuffs(UserManager.Instance.User);
            return lockedReelBuffs.Any(b => b.TurnsRemaining >= 0);
        }
        return false;
    }

    /// <summary>
    /// Appends the free spin counter update and starts the queue right away, outside the spin queue
    /// build.
    /// </summary>
    public virtual void UpdateFreeSpinAndBonusGUI(float delay = 0f)
    {
        OperationQueue.Append(new UpdateFreeSpinCounterOperation(this, delay));
        OperationQueue.Execute(false);
    }

    /// <summary>
    /// Same resource sum as GetRetriggerCount but over the given list, and only on secondary
    /// machines; the primary machine returns 0.
    /// </summary>
    public double GetCurrentRetriggerAmount(List<Resource> winnings)
    {
        double retrigger = 0;

        if (!IsSecondaryMachine())
        {
            return retrigger;
        }

        if (Machine.Config == null)
        {
            return 0;
        }

        if (Machine.Config.BetResource == "Credits")
        {
            return 0;
        }

        foreach (var w in winnings)
        {
            if (w.Name.ToLower() == Machine.Config.BetResource.ToLower())
            {
                retrigger += w.Count;
            }
        }
        return retrigger;
    }

    /// <summary>
    /// With no retrigger it schedules a normal GUI update; otherwise it shows the user's bet
    /// resource count minus the retrigger. For example, 10 free spins with 3 retriggered shows 7.
    /// Returns whether anything was retriggered.
    /// </summary>
    public bool IsRetriggerAfterUpdateSpinCount(List<Resource> winnings)
    {
        double retrigger = GetCurrentRetriggerAmount(winnings);
        if (retrigger == 0.0)
        {
            UpdateFreeSpinAndBonusGUI(0f);
        }
        else
        {
            UpdateFreespinCount((int)(UserManager.Instance.User.GetResource(Machine.Config.BetResource).Count - retrigger));
        }
        return retrigger > 0.0;
    }

    /// <summary>
    /// Win display used while locked reels are active. The wait defaults to 1 second, is replaced
    /// by a positive UX value, and is then replaced by the config's SpinDelay when that is zero or
    /// more. BuildQueue only calls this when LockedReelsFeature found the feature.
    /// </summary>
    private void DoLockedReelOperations(bool isMultilineMachine)
    {

        float reelStopWaitTime = 1;
        if(UXData != null && UXData.LockedReelSpinDelayDuration > 0f)
        {
            reelStopWaitTime = UXData.LockedReelSpinDelayDuration;
        }
        var lockedReelsFeature = Machine.GetFeature<LockedReelsFeature>();
        if (lockedReelsFeature.LastLockedReelsConfig.SpinDelay >= 0f)
        { 
            reelStopWaitTime = lockedReelsFeature.LastLockedReelsConfig.SpinDelay;
        }
        ShowStandardWinOperation showStandardWin = new ShowStandardWinOperation(this, null, true);

        // Total win is the sum of payouts times the user's bet: payouts of 2 and 3 at a bet of 50
        // give 250.
        double totalWin = LastSpinResult.Spin.Result.Winnings.Sum(win => win.Payout.Amount) * UserManager.Instance.User.BetAmount;
        if (totalWin > 0)
        {
            OperationQueue.Push(showStandardWin);
        }
        bool isMultiLine = isMultilineMachine;
        if (Root.IsTurboModeEnabled())
        {
            isMultiLine = false;
            LineCycleSeconds = LineCycleSecondsTurbo;
        }
        OperationQueue.Append(new ShowPaylinesOperation(this, Machine.Config.Paylines)
        {
            CycleLines = isMultiLine,
            CycleTimeSeconds = LineCycleSeconds,
            WaitSeconds = reelStopWaitTime,
            Skippable = true,
            ShowPaylineAnimations = ShowPaylineAnimations
        });

        OperationQueue.Append(new WaitOperation(reelStopWaitTime, false));

        // When the locked-reel result ends on this spin, the win is the feature's running total
        // plus this spin's win, shown unless the end condition is "untillose".
        if (lockedReelsFeature.LockedReelResult.OnSpinEnd)
        {
            if (totalWin > 0 && lockedReelsFeature.LastLockedReelsConfig.EndCondition != "untillose")
            {
                LockedReelsFeatureView feat = (LockedReelsFeatureView)gameObject.GetComponent<LockedReelsFeatureView>();
                if (feat != null)
                {
                    // With big wins enabled, a qualifying total shows the big win and anything
                    // else shows the plain rollup; with big wins disabled, the big win check only
                    // becomes a flag on the rollup.
                    if (lockedReelsFeature.LastLockedReelsConfig.BigWinEnabled)
                    {
                        ShowWinsOperation showWinsOperation = new ShowWinsOperation(this, reelStopWaitTime, feat.CurrentTotalCreditWins + totalWin, false, false, false);
                        ShowBigWinOperation showBigWin = new ShowBigWinOperation(this, null, feat.CurrentTotalCreditWins + totalWin);
                        if (showBigWin.ShouldShow)
                        {
                            OperationQueue.Append(showBigWin);
                        }
                        else
                        {
                            OperationQueue.Append(showWinsOperation);
                        }
                    }
                    else
                    {
                        ShowBigWinOperation showBigWin = new ShowBigWinOperation(this, null, feat.CurrentTotalCreditWins + totalWin);
                        OperationQueue.Append(new ShowWinsOperation(this, reelStopWaitTime, feat.CurrentTotalCreditWins + totalWin, showBigWin.ShouldShow, false, false));
                    }
                }
            }

            if (!Root.UI.CurrentSlotMachineUI.HasSpecificWinAnimation())
            {
                OperationQueue.Append(new ShowCreditsOperation(this, 0, 0));
                OperationQueue.Push(new CompleteCreditsOperation(this));
            }
            else
            {
                Root.UI.CurrentSlotMachineUI.AddWinAnimationToQueue(this, OperationQueue, 0);
            }
        }
        else
        {
            // Mid-feature spins show a zero win and credit rollup over the wait time.
            OperationQueue.Append(new ShowWinsOperation(this, reelStopWaitTime, 0, false, false, false));
            OperationQueue.Append(new ShowCreditsOperation(this, reelStopWaitTime, 0));
            OperationQueue.Push(new CompleteCreditsOperation(this));
            OperationQueue.Append(new CompleteWinsOperation(this));
        }
    }

    /// <summary>
    /// Need to the put the game object after the highest symbol
    /// </summary>
    /// <param name="instance"></param>
    public void PutGameObjectInSymbolSortOrder(GameObject instance)
    {
        int sortOrder = WinningSymbolSortOrderOverride;

        if (sortOrder == 0)
        {
            sortOrder = -8;
        }

        foreach (Renderer r in instance.GetComponentsInChildren<Renderer>())
        {
            r.sortingOrder = sortOrder;
        }
    }

    /// <summary>
    /// Returns true regardless of the machine's payline configuration.
    /// </summary>
    public bool HadPaylines()
    {
        return true;
        
    }

    /// <summary>
    /// Subclasses can override this hook; here it returns 0 seconds.
    /// </summary>
    public virtual float GetAnticipationTime()
    {
        return 0;
    }
}
