/*
 * Drives the on-screen side of one slot machine in a Unity scene. Start picks a slot configuration
 * from the attached text assets and the user's experiment values, builds the machine logic and a
 * slots state machine around this view, then creates reel views laid out inside ReelRect and sets
 * their starting positions. Spins go out from Spin or DragSpin through the OnSpin event, reel
 * stops come in through StopSpinning, and each reel's completion is raised again as OnSpinComplete
 * with its index. DisplayAnimation receives SlotAnimation objects and turns each one into
 * highlights, payline trails, borders, doobers, dialogs or reel effects, raising
 * OnAnimationComplete once a dialog closes. Update drains a timer queue and turns a vertical drag
 * over the reels into either a spin or a snap-back, while StopAnimations and ClearLines empty the
 * shared per-cell effect, line and prefab lists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;
using System.Linq;
using Engine;
using Engine.Config;
using Assets.SlotMachineLogic;
using Holoville.HOTween;

public class SlotMachineView : ScreenBehavior
{
	/// <summary>
	/// Indexed by the respinCurve argument of StopSpinning. An index at or beyond Count yields a
	/// null curve, so an empty list is accepted. RespinStopDuration is passed along with the curve
	/// to every reel stop.
	/// </summary>
	public List<AnimationCurve> RespinStopCurve = new List<AnimationCurve>();
	public float RespinStopDuration = 1f;

	/// <summary>
	/// Start uses index 0 by default and index 1 when the economy experiment value is 1 or 3 and at
	/// least two entries exist. ManagedConfig follows the same index rule for result tables.
	/// SingleLineConfig[0], when present, takes precedence over both unless the machine-balance
	/// experiment is 1.
	/// </summary>
	public List<TextAsset> PhysicalConfig;
	public List<TextAsset> ManagedConfig;
	public List<TextAsset> SingleLineConfig;
	
	public BaseMachineSpecificUI MachineUI;
	public GameObject Content;
	/// <summary>
	/// Read by the code as x = left edge, y = top edge, z = total width and w = total height, in
	/// Content's local space. Reels split z evenly and rows split w evenly, with rows running
	/// downward from y.
	/// </summary>
	public Vector4 ReelRect;
	public tk2dTextMesh PaylineWinDisplay;
	public GameObject PaylineRenderer;
	public GameObject BorderRenderer;

	//Flag to indicate if we need to display winning line/scatter borders with dots on win.
	public bool DisplayBordersOnWin;

	public GameObject StaticPaylineRenderer;

	public GameLogic GameLogic;
	
	public GameObject DooberSpawnerPrefab;
	public GameObject DooberTarget;
	public string MachineName;
	public string SlotConfigName;
	public GameObject HighlightEffect;
	public tk2dSpriteAnimation AnimationLibrary;

	public GameObject BGDim;
	public SwapAnimationDoober SwapAnimationDoober;
	public SymbolBGEffect SymbolBGEffectPrefab;
	public GameObject SyncHiddenPrefab;

	public bool IsPrimarySlot;

	public Doober ResourceGrantDoober;
	public List<GameObject> ResourceGrantEffects;
	/// <summary>
	/// Gates all drag handling in Update. It is set false in Start and while a snap-back tween
	/// runs, and each snap-back tween sets it true again when it completes.
	/// </summary>
	public bool DragModeEnabled
	{
		get;
		set;
	}

	/// <summary>
	/// The as-cast gives null when StateMachine is some other type. StopSpinning reads LastSpin
	/// through this property.
	/// </summary>
	protected SlotsStateMachine SlotsStateMachine
	{
		get
		{
			return StateMachine as SlotsStateMachine;
		}
	}

	public ISlotMachine Machine
	{
		get;
		private set;
	}
	public UILogic UI;
	public bool IsProgressive;

	//Start is called before the first frame update
	void Start()
	{
		UI = (UILogic) FindObjectOfType(typeof(UILogic));
		DefaultPosition = transform.localPosition;
		// The tournament positions are fixed offsets from the starting local position. SetPosition
		// blends between the two of them according to screen aspect.
		TournamentPosition = new Vector3(DefaultPosition.x + 172, DefaultPosition.y, DefaultPosition.z);
		TabletTournamentPosition = new Vector3(DefaultPosition.x + 230, DefaultPosition.y, DefaultPosition.z + 244);
		PrefabReferences = (PrefabReferences)FindObjectOfType(typeof(PrefabReferences));
		AudioReferences = (AudioClipReferences)FindObjectOfType(typeof(AudioClipReferences));
		DragModeEnabled = false;
		TimerQueue = new List<TimerEntry>();
		int machineVariant = 0;
		User = UserManager.Instance.User;
		
		TextAsset SelectedConfig = null;
		TextAsset SelectedManagedConfig = null;

		// Economy experiment value. A value of 1 or 3 selects the second physical config and the
		// second managed result table below.
		int experiment = UserManager.Instance.GetExperiment("E3");
		int machineBalanceExperiment = UserManager.Instance.GetExperiment("PhysicalMachineBalance");

		// Check for machine-specific override of economy split test
		if (UserManager.Instance.HasExperiment(MachineName + "EconOverride"))
		{
			experiment = UserManager.Instance.GetExperiment(MachineName + "EconOverride");
		}

		if ((experiment == 1 || experiment == 3) && PhysicalConfig != null && PhysicalConfig.Count > 1)
		{
			SelectedConfig = PhysicalConfig[1];
		}
		else if (PhysicalConfig != null && PhysicalConfig.Count > 0)
		{
			SelectedConfig = PhysicalConfig[0];
		}

		// A single-line config is preferred by default. A machine-balance experiment value of 1
		// drops it whenever a physical config was found, so the physical path runs instead.
		if (SingleLineConfig != null && SingleLineConfig.Count > 0)
		{
			SelectedManagedConfig = SingleLineConfig[0];	
		}
		
		if (machineBalanceExperiment == 1 && SelectedConfig != null)
		{
			SelectedManagedConfig = null;
		}

		// Single-line path: the chosen asset's bytes are parsed into a SingleLineSlotConfig, which
		// also becomes Config.
		if (SelectedManagedConfig != null)
		{
			SelectedConfig = SelectedManagedConfig;	
			SingleLineSlotConfig SlotConfig;
			using (MemoryStream stream = new MemoryStream(SelectedConfig.bytes))
			{
				SlotConfig = new SingleLineSlotConfig(stream);
			}
			Config = SlotConfig;
			var lossBalanceExperiment = UserManager.Instance.GetExperiment("LossBalance2");
			// The same LossBalance2 value selects both the loss variant and the anticipation
			// variant.
			SlotConfig.LossConfigVariants.SetVariant(lossBalanceExperiment);
			SlotConfig.AnticipationVariant.SetVariant(lossBalanceExperiment);
			SlotConfig.AllowDuplicateResultsForLosses = true;

			// Bets come from the first MachineBets entry whose Names include this config's name.
			// When that entry is missing or has no Bets, the entry named Default is used instead,
			// and OverrideBets receives its Bets.
			if (ConfigManager.Instance.MachineBets != null)
			{
				var myBets = ConfigManager.Instance.MachineBets.FirstOrDefault(m => m.Names.Contains(Config.Name));
				if (myBets == null || myBets.Bets == null)
				{
					myBets = ConfigManager.Instance.MachineBets.FirstOrDefault(m => m.Names.Contains("Default"));
				}
				Config.OverrideBets(myBets.Bets);
			}

			// With more than one variant, the user is put into a split experiment named after the
			// machine, with Value set to the variant count. The experiment is created only when
			// absent. The variant read back also selects the reel start position group further
			// down.
			if (SlotConfig.MachineVariants > 1)
			{
				UserManager um = UserManager.Instance;
				string machineExpName = Util.GetMachineExperimentName(SlotConfig.Name);
				if (!um.HasExperiment(machineExpName))
				{
					// Generate new experiment
					um.SetExperimentValues(new List<ExperimentData>
					{
						new ExperimentData
						{
							Name = machineExpName,
							Type = "Split",
							Value = SlotConfig.MachineVariants
						}
					});
				}

				machineVariant = um.GetExperiment(machineExpName);
				Util.SetupMachineExperiment(SlotConfig, machineVariant);
			}
			else
			{
				// Set up initial features
				Util.SetupMachineExperiment(SlotConfig, 0);
			}

			Machine = new SingleLineSlotMachine(SlotConfig, null);
		}
		else
		{
			// Physical path: a plain SlotConfig. Machine XP is granted only when the user's last
			// bundle config is a full lobby. The rarity is then taken from the bundle with the
			// same name, if there is one.
			using (Stream stream = new MemoryStream(SelectedConfig.bytes))
			{
				Config = new SlotConfig(stream);
			}
			
			Config.GrantMachineXP = User.LastBundleConfig.IsFullLobby();
			if (Config.GrantMachineXP)
			{
				BundleDescription bundle = ConfigManager.Instance.Bundles.FirstOrDefault(b => b.Name == Config.Name);
				if (bundle != null)
				{
					Config.MachineRarity = bundle.Lobby;
				}
			}

			if (ConfigManager.Instance.MachineBets != null)
			{
				var myBets = ConfigManager.Instance.MachineBets.FirstOrDefault(m => m.Names.Contains(Config.Name));
				if (myBets == null || myBets.Bets == null)
				{
					myBets = ConfigManager.Instance.MachineBets.FirstOrDefault(m => m.Names.Contains("Default"));
				}
				Config.OverrideBets(myBets.Bets);
			}

			MachineResultCollection MachineResults = null;

			// Managed configs also load a precomputed result collection. Experiment 1 or 3 uses
			// ManagedConfig[1] when it exists; every other case uses index 0.
			if (Config.IsManaged())
			{
				TextAsset managedConfig;

				if (experiment == 1 || experiment == 3)
				{
					if (ManagedConfig != null && ManagedConfig.Count > 1)
					{
						managedConfig = ManagedConfig[1];
					}
					else
					{
						managedConfig = ManagedConfig[0];
					}
				}
				else
				{
					managedConfig = ManagedConfig[0];
				}
				Stream mrStream = new MemoryStream(managedConfig.bytes);
				MachineResults = new MachineResultCollection();
				MachineResults.ReadFromFile(mrStream);
			}

			if (Config.MachineVariants > 1)
			{
				UserManager um = UserManager.Instance;
				string machineExpName = Util.GetMachineExperimentName(Config.Name);
				if (!um.HasExperiment(machineExpName))
				{
					// Generate new experiment
					um.SetExperimentValues(new List<ExperimentData>
					{
						new ExperimentData
						{
							Name = machineExpName,
							Type = "Split",
							Value = Config.MachineVariants
						}	
					});
				}

				machineVariant = um.GetExperiment(machineExpName);
				Util.SetupMachineExperiment(Config, machineVariant);
			}
			else
			{
				// Set up initial features
				Util.SetupMachineExperiment(Config, 0);
			}
			// MachineResults stays null for configs that are not managed.
			Machine = new SlotMachine(Config, MachineResults, null);
		}

		UI.InitMachineUI(Config);
		MachineEventManager.Instance.LoadMachineEvent(Machine.Config.Name);

		// Only the config's AutoSpin flag chooses between the two state machines, and both start
		// in the idle state.
		if (Config.AutoSpin)
		{
			StateMachine = new AutoSpinSlotsStateMachine(Machine, User, this, GameLogic);
			StateMachine.TransitionTo(new IdleGameState());
		}
		else
		{
			StateMachine = new SlotsStateMachine(Machine, User, this, GameLogic);
			StateMachine.TransitionTo(new IdleGameState());
		}
		string reelStartVariant = String.Empty;

		string[] reelPosVariants = Config.ReelStartPositions.Split(':');
		// When there is more than one variant, one colon-separated group is required per variant.
		// A mismatch throws here, before any reel is built.
		if (reelPosVariants.Length != Config.MachineVariants && Config.MachineVariants > 1)
		{
			throw new System.Exception("ReelStartPositions need more positions to match the number of ReelLayouts; they should be the same number as MachineVariants, using a colen as the deliminator.  For example, the ReelStartPositions in Machine tab of a machine config file with 3 variants can be: 13,6,13:1,1,1:2,2,2");
		}
		reelStartVariant = reelPosVariants[machineVariant];

		// A group of one character or less falls back to splitting the whole ReelStartPositions
		// string by commas. Example: '13,6,13:1,1,1:2,2,2' with variant 1 gives the group '1,1,1',
		// so every reel starts at index 1.
		string[] reelPos = null;
		int[] reelIndexes = null;

		//Check if we need to split machineVariants
		if (reelStartVariant.Length > 1)
		{
			reelPos = reelStartVariant.Split(',');
		}
		else
		{
			reelPos = Config.ReelStartPositions.Split(',');
		}

		// Count mismatches and out-of-range indexes are only logged. The loop still reads
		// reelPos[i] for every reel up to ReelCount.
		if (reelPos.Length != Config.ReelCount)
		{
			Debug.LogError("ReelStartPositions set but not matching ReelCount!");
		}

		reelIndexes = new int[Config.ReelCount];
		for (int i = 0; i < Config.ReelCount; i++)
		{
			reelIndexes[i] = System.Convert.ToInt32(reelPos[i]);

			if (reelIndexes[i] < 0 || reelIndexes[i] >= Config.Layout[i].Count)
			{
				Debug.LogError("ReelStartPositions set but not a valid reel index: " + reelIndexes[i]);
			}

		}

		// BuildReels must come before the loop below, which fills in the reels it creates.
		BuildReels(Config.ReelCount);

		// Configured start positions apply only on the first visit in a session. Once the machine
		// name is recorded as played, each reel gets a random position instead.
		if (UserManager.Instance.MachinesPlayedThisSession.Contains(MachineName))
		{
			reelIndexes = null;
			Debug.Log("positions are random");
		}

		for (int i = 0; i < Reels.Count; i++)
		{
			ReelView reel = Reels[i];
			reel.VisibleSymbols = Config.VisibleSymbolsPerReel;
			reel.SymbolBG = Config.SymbolBG;
			reel.Symbols = Config.Layout[i];
			reel.ReelPosition = reelIndexes != null ? reelIndexes[i] : UnityEngine.Random.Range(0, reel.Symbols.Count - 1);
			reel.SwapAnimationDoober = SwapAnimationDoober;
			reel.MachineName = MachineName;
		}
		// Removes any dim left on the background and refreshes the achievement resource display
		// before the XP and progressive UI are set up.
		RemoveBGDim();

		UpdateAchievementResources();

		if (Config.GrantMachineXP)
		{
			UI.CurrentSlotMachineUI.MachineLevelUI.Rarity = Config.MachineRarity;
			UI.CurrentSlotMachineUI.UpdateMachineExp(GetMachineXP(), true);
		}

		IsProgressive = GameLogic.IsMachineProgressive(MachineName);
		UI.CurrentSlotMachineUI.InitProgressives(MachineName);
		
		// For the primary slot
		if (IsPrimarySlot)
		{
			// Only the primary slot publishes its config and resets the user's bet to this
			// machine's default.
			GameLogic.CurrentPrimarySlotConfig = Config;
			UserManager.Instance.User.BetAmount = UserManager.Instance.GetDefaultBet(Config);
			// The progressive check uses the LoadTarget's machine name, not MachineName. A null
			// dialog means the tutorial was already seen, so the progressive UI is shown. An open
			// dialog instead keeps the toasters hidden, without animation.
			var load = (LoadTarget) FindObjectOfType(typeof(LoadTarget));

			// Initialize progressive jackpot bonding state
			if (GameLogic.IsMachineProgressive(load.MachineName))
			{
				var dialog = UI.ShowProgressiveJackpotDialog(Config);
				if (dialog == null)
				{
					// Has already seen tutorial
					UI.CurrentSlotMachineUI.ModifyProgressiveUI(true);
				}
				else
				{
					UI.CurrentSlotMachineUI.HideProgressiveToasters(animate:false);
				}
			}
		}

		// Tournament position
		if (Engine.GameConfig.Instance.HasTournamentConfigForMachine(MachineName) &&
			UserManager.Instance.GetExperiment("TournamentsV2") == 1)
		{
			// The start position follows whether the tournament window is open, and it is applied
			// instantly.
			if (UI.TournamentWindow.IsOpen())
			{
				SetPosition(SCREEN_POSITION_TOURNAMENT, animate: false);
			}
			else
			{
				SetPosition(SCREEN_POSITION_DEFAULT, animate: false);
			}
		}
		
		
		if (UserManager.Instance.GetExperiment("StopIndividualReels") == 1)
		{
			// Clears the TouchLayer bit in the UI camera's culling mask, so that camera stops
			// rendering objects on that layer.
			UI.Camera.cullingMask &= ~(1 << LayerMask.NameToLayer("TouchLayer"));
		}
	}
	
	public override void ChangeSnapshot()
	{
		// Non-primary slots switch the mixer to the free-spin snapshot and the primary slot to the
		// normal one, each over one second.
		if (!IsPrimarySlot)
		{
			SlotsAudioManager.Instance.ChangeMixerSnapshot("Freespin play mode", 1f);
		}
		else
		{
			SlotsAudioManager.Instance.ChangeMixerSnapshot("Normal play mode", 1f);
		}
	}

	/// <summary>
	/// Reused buffer. Due entries are gathered first and removed afterwards, because removing from
	/// TimerQueue while enumerating it would throw.
	/// </summary>
	List<TimerEntry> matchedTimerEntries = new List<TimerEntry>();
	void Update()
	{
		if (TimerQueue.Count > 0)
		{
			foreach (TimerEntry entry in TimerQueue)
			{
				// An entry is due once its time, set from Time.fixedTime in AddTimerEntry, is
				// strictly earlier than the current one. Entries that are no longer Valid are
				// dropped without their callback running.
				if (entry.Time < Time.fixedTime)
				{
					matchedTimerEntries.Add(entry);
				}
			}

			foreach (TimerEntry entry in matchedTimerEntries)
			{
				if (entry.Valid)
				{
					entry.Callback();
				}
				TimerQueue.Remove(entry);
			}

			matchedTimerEntries.Clear();
		}

		// Drag input is ignored unless drag mode is on, the config allows drag spins and no modal
		// UI is open. The timer queue above is processed in every case.
		if (!DragModeEnabled || Config.DisableDragSpin || GameLogic.UI.Modal != ModalMode.Off)
		{
			return;
		}
		
		bool upEvent = false;
		bool downEvent = false;
		Vector2 fingerPosition = Vector2.zero;
		if (Input.touches.Length > 0)
		{
			var touch = Input.touches[0];
			upEvent = touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended;
			downEvent = touch.phase == TouchPhase.Began;
			fingerPosition = touch.position;
		}
		
		// Simulator
		if (Input.GetMouseButton(0))
		{
			downEvent = Input.GetMouseButtonDown(0);
			fingerPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		}
		upEvent = Input.GetMouseButtonUp(0);

		// Compare to reel bounds
		if (downEvent)
		{
			// A drag starts only when the press ray hits a collider on layer 8. The hit point
			// becomes the reference for measuring movement, and any running symbol animations are
			// cleared.
			Ray ray = ((Camera) tk2dCamera.Instance.GetComponent(typeof(Camera))).ScreenPointToRay(fingerPosition);
			RaycastHit hit;
			if (!Physics.Raycast(ray, out hit, Mathf.Infinity))
			{
				return;
			}
			
			if (hit.collider.gameObject.layer != 8)
			{
				return;
			}
			
			lastWorldTouch = hit.point;
			dragging = true;
			dragDelta = 0;
			RaiseClearAnimations();
		}
		
		if (upEvent)
		{
			if (!dragging)
			{
				return;
			}
			dragging = false;
			
			// On release, the last samples (at most ten) are averaged and scaled by the visible
			// symbol count. Example: samples averaging 1.5 reel heights per second with 3 visible
			// symbols give 4.5, which is above 4, so the reels spin at speed 4.5. Slower drags
			// snap back instead.
			float averageVelocity = 0;
			foreach (float velocity in dragVelocity)
			{
				averageVelocity += velocity;
			}
			averageVelocity /= dragVelocity.Count;
			averageVelocity *= Config.VisibleSymbolsPerReel;
			if (averageVelocity > 4)
			{
				DragSpin(averageVelocity);
			}
			else
			{
				DragModeEnabled = false;
				DragTweens.Clear();
				// Each snap-back tween moves a reel's ReelPosition by -dragDelta relative to its
				// current value over one second, undoing the accumulated drag. Drag mode stays off
				// until a tween completes.
				for (int i = 0; i < Config.ReelCount; i++)
				{
					DragTweens.Add(HOTween.To(Reels[i], 1f, new TweenParms()
						.Prop("ReelPosition", -dragDelta, true)
						.Ease(EaseType.EaseOutBack)
						.OnComplete(() =>
						{
							DragModeEnabled = true;
						})));
				}
			}
		}
		
		if (dragging)
		{
			Ray ray = ((Camera) tk2dCamera.Instance.GetComponent(typeof(Camera))).ScreenPointToRay(fingerPosition);
			RaycastHit hit;
			if (!Physics.Raycast(ray, out hit, Mathf.Infinity))
			{
				return;
			}

			// amount is the vertical movement of the hit point divided by the total reel height,
			// positive when the hit point rises. The velocity sample has the opposite sign and is
			// also divided by frame time. Only the latest ten samples are kept.
			float amount = -(lastWorldTouch - hit.point).y / ReelRect.w;
			dragVelocity.Add((lastWorldTouch - hit.point).y / ReelRect.w / Time.deltaTime);
			if (dragVelocity.Count > 10)
			{
				dragVelocity.RemoveAt(0);
			}
			RollReel(amount);

			// The ray is cast again after the reels roll, so the next frame measures from the hit
			// point after this move.
			ray = ((Camera) tk2dCamera.Instance.GetComponent(typeof(Camera))).ScreenPointToRay(fingerPosition);
			if (!Physics.Raycast(ray, out hit, Mathf.Infinity))
			{
				return;
			}
			lastWorldTouch = hit.point;
		}
	}

	void FixedUpdate()
	{
		// Only progressive machines, as decided in Start, refresh their progressive values, and
		// they do so on every physics step.
		if (IsProgressive)
		{
			UI.CurrentSlotMachineUI.UpdateProgressiveUI(MachineName);
		}
	}

	public void RollReel(float amount)
	{
		// amount is in reel heights and is converted to symbols with VisibleSymbolsPerReel.
		// Example: 0.1 with 3 visible symbols moves each reel 0.3 symbols. dragDelta keeps the
		// running total so a snap-back can undo it.
		for (int i = 0; i < Config.ReelCount; i++)
		{
			Reels[i].ReelPosition += amount * Config.VisibleSymbolsPerReel;
		}
		dragDelta += amount * Config.VisibleSymbolsPerReel;
	}

	public void SetReelSpinSpeed(float speed)
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			ReelView reel = Reels[i];
			if (reel != null)
			{
				reel.SpinSpeed = speed;
			}
		}
	}

	public void Spin()
	{
		// The payline preview is stopped by name, which matches the string-started coroutine in
		// ShowAllPaylines. Snap-back tweens are killed so they stop moving the reels during the
		// spin. Only this path logs the spin stat; DragSpin uses the drag velocity as speed and
		// logs nothing.
		StopCoroutine("PaylineSpray");
		foreach (var tween in DragTweens)
		{
			tween.Kill();
		}
		SetReelSpinSpeed(Config.SpinningSpeed);
		RaiseSpin();
		LogSpinStat();
	}

	public void DragSpin(float velocity)
	{
		SetReelSpinSpeed(velocity);
		RaiseSpin();
	}

	public void SpinningStarted()
	{
		// With an active melting wild buff, the replay spin audio plays and the background gets no
		// SpinStart message. In both cases a pending Invoke of DelayedSpinEnd on this component is
		// cancelled.
		if (UserManager.Instance.User.BuffManager.HasActiveMeltingWild(Config.Name, Config.BetResource, false))
		{
			if (ReplaySpinAudio != null)
			{
				SlotsAudioManager.Instance.Play(ReplaySpinAudio, 1f, 0f, -1, null);
			}
		}
		else
		{
			GameLogic.Background.SendMessage("SpinStart", SendMessageOptions.DontRequireReceiver);
		}
		CancelInvoke("DelayedSpinEnd");
	}

	public void SpinningComplete()
	{
		// If meltingsticky buff is active, show animation
		var buffs = UserManager.Instance.User.BuffManager.GetValidActiveBuffs(Config.Name, Config.BetResource);
		foreach (var buff in buffs)
		{
			if (buff is MeltingStickySymbolBuff)
			{
				var sticky = buff as MeltingStickySymbolBuff;
				// The respin overlay is created only once, while a melting sticky buff still has
				// turns left. The first such buff with zero turns destroys the overlay and ends
				// the loop.
				if (sticky.TurnsRemaining > 0)
				{
					if (RespinMachineAnimation != null && RespinMachineAnimationInstance == null)
					{
						RespinMachineAnimationInstance = Instantiate(RespinMachineAnimation) as GameObject;
						RespinMachineAnimationInstance.transform.parent = transform;
						RespinMachineAnimationInstance.transform.localPosition = Vector3.zero;
						SlotsAudioManager.Instance.Play(RespinMachineAudio, 1f, 0f, -1, null);
					}
				}
				else if (sticky.TurnsRemaining == 0)
				{
					if (RespinMachineAnimationInstance)
					{
						Destroy(RespinMachineAnimationInstance);
					}
					break;
				}
			}
		}

		foreach (ReelView reel in Reels)
		{
			reel.DestroyRespinAnimations();
		}

		// Spin-end music is sent right away unless autospin is running. During autospin it is sent
		// only if the config asks for it.
		if (GameLogic.Autospinning)
		{
			if (Config.AutoSpinMusicStop)
			{
				DelayedSpinEnd();
			}
		}
		else
		{
			DelayedSpinEnd();
		}
	}

	public void DelayedSpinEnd()
	{
		// Chooses the instant or the normal spin-end message by config. With DontRequireReceiver,
		// SendMessage does nothing when the background has no handler.
		if (Config.SpinMusicInstantStop)
		{
			GameLogic.Background.SendMessage("SpinEndInstant", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			GameLogic.Background.SendMessage("SpinEnd", SendMessageOptions.DontRequireReceiver);
		}
	}

	public bool IsSpinning()
	{
		// Returns true as soon as any reel reports that it is spinning.
		for (int i = 0; i < Reels.Count; i++)
		{
			if (Reels[i].IsSpinning())
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Creates per-cell effects indexed [reel][row]: doober emitters, symbol highlights and
	/// optional background effects, plus one highlight per whole reel. It must run before the
	/// highlight Show methods, the doober and grant animations, and the shift and background
	/// animation helpers, because they index these lists.
	/// </summary>
	public void BuildEffects()
	{
		DooberSpawners = new List<List<DooberEmitter>>();
		SymbolHighlights = new List<List<Highlight>>();
		ReelHighlights = new List<Highlight>();
		SuperSymbolHighlights = new List<List<Highlight>>();
		BGEffects = new List<List<SymbolBGEffect>>();
		for (int i = 0; i < Config.ReelCount; i++)
		{
			List<DooberEmitter> spawners = new List<DooberEmitter>();
			List<Highlight> highlights = new List<Highlight>();
			List<SymbolBGEffect> bgeffects = new List<SymbolBGEffect>();
			for (int j = 0; j < Config.VisibleSymbolsPerReel; j++)
			{
				GameObject spawnerInstance = Instantiate(DooberSpawnerPrefab, Vector3.zero, Quaternion.identity) as GameObject;
				spawnerInstance.transform.parent = Content.transform;
				// The emitter starts at the cell centre. Example: with ReelRect (-300, 200, 600,
				// 450), 5 reels and 3 rows, each cell is 120 by 150, so reel 0 row 0 sits at
				// (-240, 125). The emitter is then shifted 800 units along the direction from its
				// world position toward the world origin.
				spawnerInstance.transform.localPosition = new Vector3((float)(ReelRect.x + (i + 0.5) * (ReelRect.z/Config.ReelCount)), (float)(ReelRect.y - (j+0.5) * (ReelRect.w/Config.VisibleSymbolsPerReel)), -0.5f);
				Vector3 direction = new Vector3(0, 0, 0) - spawnerInstance.transform.position;
				direction.Normalize();
				direction *= 800;
				spawnerInstance.transform.localPosition = spawnerInstance.transform.localPosition + direction;
				spawnerInstance.transform.localRotation = Quaternion.identity;
				spawnerInstance.GetComponent<DooberEmitter>().Target = DooberTarget;
				spawners.Add(spawnerInstance.GetComponent<DooberEmitter>());
				// Symbol highlights use the cell's top-left corner as origin and a negative
				// height, so the box extends downward over the cell.
				highlights.Add(BuildHighlight(ReelRect.x + i * (ReelRect.z/Config.ReelCount), ReelRect.y - (j) * (ReelRect.w/Config.VisibleSymbolsPerReel), -0.12f, ReelRect.z/Config.ReelCount, -(ReelRect.w/Config.VisibleSymbolsPerReel)));

				SymbolBGEffect bgeffect = null;
				if (SymbolBGEffectPrefab != null)
				{
					bgeffect = Instantiate(SymbolBGEffectPrefab, Vector3.zero, Quaternion.identity) as SymbolBGEffect;
					bgeffect.transform.parent = Content.transform;
					bgeffect.transform.localPosition = new Vector3((float)(ReelRect.x + (i + 0.5) * (ReelRect.z/Config.ReelCount)), (float)(ReelRect.y - (j+0.5) * (ReelRect.w/Config.VisibleSymbolsPerReel)), -0.05f);
					// Background effects start inactive. When the prefab is missing, null is still
					// added so that row indexes stay aligned.
					bgeffect.gameObject.SetActive(false);
				}
				
				bgeffects.Add(bgeffect);
			}
			ReelHighlights.Add(BuildHighlight(ReelRect.x + i * (ReelRect.z/Config.ReelCount), ReelRect.y, -0.12f, ReelRect.z/Config.ReelCount, -ReelRect.w));

			// Build super symbol effects
			if (Config.SuperSymbols != null)
			{
				foreach (SuperSymbol superSymbol in Config.SuperSymbols)
				{
					// The outer list grows until index size-1 exists. For each reel, every super
					// symbol then adds a full-height highlight that is size reels wide and starts
					// at that reel.
					while (SuperSymbolHighlights.Count < superSymbol.Size)
					{
						SuperSymbolHighlights.Add(new List<Highlight>());
					}
					List<Highlight> sizedHighlights = SuperSymbolHighlights[superSymbol.Size - 1];
					sizedHighlights.Add(BuildHighlight(ReelRect.x + i * (ReelRect.z/Config.ReelCount), ReelRect.y, -0.12f, superSymbol.Size * (ReelRect.z/Config.ReelCount), -ReelRect.w));
				}
			}

			SymbolHighlights.Add(highlights);
			DooberSpawners.Add(spawners);
			BGEffects.Add(bgeffects);
		}
	}

	public Highlight BuildHighlight(float x, float y, float z, float width, float height)
	{
		// The highlight is parented to Content, given its origin and box, and left inactive until
		// a Show method activates and plays it.
		GameObject highlightObject = Instantiate(HighlightEffect, Vector3.zero, Quaternion.identity) as GameObject;
		highlightObject.transform.parent = Content.transform;
		highlightObject.transform.localRotation = Quaternion.identity;
		Highlight highlight = highlightObject.GetComponent<Highlight>();

		highlight.Origin = new Vector3(x, y, z);
		highlight.Box = new Vector2(width, height);
		highlightObject.SetActive(false);
		return highlight;
	}

	public void ShowSymbolHighlight(int x, int y)
	{
		// Indexes are [reel][row] and are valid only after BuildEffects.
		SymbolHighlights[x][y].gameObject.SetActive(true);
		SymbolHighlights[x][y].Play();
	}

	public void ShowReelHighlight(int reelNum)
	{
		ReelHighlights[reelNum].gameObject.SetActive(true);
		ReelHighlights[reelNum].Play();
	}
	
	public void ShowSuperSymbolHighlight(int reelNum, int size)
	{
		// Size is 1-based, so a size-2 super symbol reads list 1.
		SuperSymbolHighlights[size - 1][reelNum].gameObject.SetActive(true);
		SuperSymbolHighlights[size - 1][reelNum].Play();
	}

	public void HideAllHighlights()
	{
		// Returns early when BuildEffects has not run. Otherwise every symbol, reel and
		// super-symbol highlight is stopped and deactivated.
		if (SymbolHighlights == null)
		{
			return;
		}

		foreach (List<Highlight> reelHighlights in SymbolHighlights)
		{
			foreach (Highlight highlight in reelHighlights)
			{
				highlight.Stop();
				highlight.gameObject.SetActive(false);
			}
		}

		foreach (Highlight reelHighlight in ReelHighlights)
		{
			reelHighlight.Stop();
			reelHighlight.gameObject.SetActive(false);
		}

		foreach (List<Highlight> superSymbolHighlights in SuperSymbolHighlights)
		{
			foreach (Highlight superHighlight in superSymbolHighlights)
			{
				superHighlight.Stop();
				superHighlight.gameObject.SetActive(false);
			}
		}
	}
	
	public void BuildReels(int count)
	{
		// Replaces the reel list. Each reel gets an equal slice of ReelRect.z, starting at
		// ReelRect.x + i times the slice width. Completion and touch events from each reel are
		// forwarded as events carrying that reel's index in this list.
		reels = new List<ReelView>();
		for (int i = 0; i < count; i++)
		{
			GameObject reelInstance = Instantiate(GameLogic.ReelPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			reelInstance.transform.parent = Content.transform;
			reelInstance.transform.localPosition = new Vector3((float)(ReelRect.x + i * (ReelRect.z/count)), (float)ReelRect.y, -0.1f);
			reelInstance.transform.localRotation = Quaternion.identity;
			ReelView reel = reelInstance.GetComponent<ReelView>();
			reel.AudioReferences = GameLogic.AudioReferences;
			reel.AvoidEdgeWilds = Config.AvoidEdgeWilds;
			reel.ArtSet = GameLogic.ArtSet;
			reel.OnSpinCompleted += reelView_OnSpinCompleted;
			reel.OnReelTouched += reelView_OnReelTouched;
			reel.Size = new Vector2(ReelRect.z/count, ReelRect.w);
			reel.SyncHiddenPrefab = SyncHiddenPrefab;
			reel.ReelIndex = i;
			reel.SlotConfig = Config;
			reel.DisableClipping = DisableClipping;
			reels.Add(reel);
		}
	}

	public List<ReelView> Reels
	{
		get
		{
			return reels;
		}
	}
	
	/// <summary>
	/// Passes the speed to each reel's own ChangeReelSpeeds, whereas SetReelSpinSpeed assigns
	/// SpinSpeed directly.
	/// </summary>
	public void ChangeReelSpeeds(float speed)
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			ReelView reel = Reels[i];
			if (reel != null)
			{
				reel.ChangeReelSpeeds(speed);
			}
		}
	}
	
	public event EventHandler OnSpin;
	/// <summary>
	/// Each Raise method checks for subscribers first, because invoking a null event delegate
	/// throws.
	/// </summary>
	public void RaiseSpin()
	{
		if (OnSpin != null)
		{
			OnSpin(this, EventArgs.Empty);
		}
	}
	
	public event EventHandler OnClearAnimations;
	public void RaiseClearAnimations()
	{
		if (OnClearAnimations != null)
		{
			OnClearAnimations(this, EventArgs.Empty);
		}
	}

	public event EventHandler OnFlushMandatoryAnimations;
	public void RaiseFlushMandatoryAnimations()
	{
		if (OnFlushMandatoryAnimations != null)
		{
			OnFlushMandatoryAnimations(this, EventArgs.Empty);
		}
	}

	public event EventHandler<BetChangedEventArgs> OnBetChanged;
	public void RaiseBetChanged(float newBet)
	{
		if (OnBetChanged != null)
		{
			OnBetChanged(this, new BetChangedEventArgs() { BetValue = newBet });
		}
	}

	public event EventHandler<ReelTouchedEventArgs> OnReelTouched;
	public void RaiseReelTouched(int reelIndex)
	{
		if (OnReelTouched != null)
		{
			OnReelTouched(this, new ReelTouchedEventArgs() { ReelIndex = reelIndex });
		}
	}

	public event EventHandler OnScreenTouched;
	public void RaiseScreenTouched()
	{
		if (OnScreenTouched != null)
		{
			OnScreenTouched(this, EventArgs.Empty);
		}
	}
	
	public event EventHandler<SpinCompleteEventArgs> OnSpinComplete;
	public void RaiseSpinComplete(int reelIndex)
	{
		if (OnSpinComplete != null)
		{
			OnSpinComplete(this, new SpinCompleteEventArgs() { ReelIndex = reelIndex });
		}
	}

	/// <summary>
	/// Returns 0 when no bundle has this config's name. Otherwise the XP comes from GameConfig for
	/// that bundle and the current user.
	/// </summary>
	public double GetMachineXP()
	{
		User user = UserManager.Instance.User;
		BundleDescription bundle = ConfigManager.Instance.Bundles.FirstOrDefault(b => b.Name == Config.Name);
		if (bundle == null)
		{
			 return 0f;
		}
		return GameConfig.GetMachineXP(bundle, user);
	}

	/// <summary>
	/// Both start paths play the reel start sound and start every reel with the same first
	/// argument. The second argument is true for normal spins and false for replays.
	/// </summary>
	public void StartSpinningAllReels()
	{
		SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get("Reel_Start"), 1f, 0f, -1, null);
		for (int i = 0; i < Reels.Count; i++)
		{
			Reels[i].StartSpin(1f, true);
		}
	}

	public void StartReplayAllReels()
	{
		SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get("Reel_Start"), 1f, 0f, -1, null);
		for (int i = 0; i < Reels.Count; i++)
		{
			Reels[i].StartSpin(1f, false);
		}
	}

	/// <summary>
	/// Clears lines, symbol animations (which also removes the dim), highlights, the payline win
	/// text, background effects and added prefabs. With cancellationAnimation set, the cancel
	/// prefabs are placed at the payline win display's position, so PaylineWinDisplay must be
	/// assigned in that case.
	/// </summary>
	public void StopAnimations(bool cancellationAnimation = false)
	{
		ClearLines();
		StopAllSymbolAnimations();
		HideAllHighlights();
		if (PaylineWinDisplay != null)
		{
			PaylineWinDisplay.gameObject.SetActive(false);
		}
		CancelBGAnimations();
		RemoveAddedPrefabs();
		
		if (cancellationAnimation)
		{
			InstantiatePrefabs(GameLogic.Background.AnimationCancelPrefabs, PaylineWinDisplay.transform.position);
		}
		if (Config.ClassicSlotsLayout)
		{
			UI.DestroyBoardWin();
		}
	}

	/// <summary>
	/// Unity reports destroyed objects as equal to null, so those entries are skipped. The list is
	/// emptied either way.
	/// </summary>
	public void RemoveAddedPrefabs()
	{
		foreach (GameObject go in AddedPrefabs)
		{
			if (go != null)
			{
				Destroy(go);
			}
		}
		AddedPrefabs.Clear();
	}

	/// <summary>
	/// Marks target cells true wherever the contributor has true, for the first length reels only.
	/// Contributor bounds are checked; target bounds are not. Example: a three-symbol payout passes
	/// length 3, so only reels 0 to 2 of the payline mask are copied.
	/// </summary>
	public void CombineMasks(MachineMask target, MachineMask contributor, int length)
	{
		for (int i = 0; i < length; i++)
		{
			for (int j = 0; j < target[i].Count; j++)
			{
				if (contributor.Count > i && contributor[i].Count > j && contributor[i][j])
				{
					(target[i])[j] = true;
				}
			}
		}
	}

	/// <summary>
	/// For machines that grant machine XP, the count depends only on the bet's position in the bet
	/// list. Example: with 10 bets and the bet at index 4, 4/10 × 25 = 10, plus 5 gives 15. The
	/// result ranges from 5 to 29. A bet that is not found counts as index 0, giving 5.
	/// </summary>
	public int GetNumberOfDoobers(double expAmount, double betAmount)
	{
		int numDoobers = GameConfig.Instance.NumberOfXpDoobers(User.Level.LevelNum, expAmount);
		if (GameLogic.CurrentSlotMachine.Config.GrantMachineXP)
		{
			int numBets = GameLogic.CurrentSlotMachine.Config.Bets.Count;

			// Determine index of bet
			int betIdx = 0;
			for (int i = 0; i < numBets; i++)
			{
				if (GameLogic.CurrentSlotMachine.Config.Bets[i].BetAmount == betAmount)
				{
					betIdx = i;
					break;
				}
			}

			numDoobers = (int)((betIdx / (float) numBets) * 25) + 5;
		}
			
		return numDoobers;
	}
	
	/// <summary>
	/// Dispatches on the animation's runtime type. The first two checks are separate ifs, so an
	/// animation can match them and still reach the chain below, which handles at most one case.
	/// Dialog cases raise OnAnimationComplete when the dialog closes, or at once when no dialog
	/// appears.
	/// </summary>
	public void DisplayAnimation(SlotAnimation anim)
	{
		// ReplaySpinAnimation is also an AllWinningLinesAnimations but is excluded here. The last
		// branch of the chain runs it as a coroutine instead.
		if (anim is AllWinningLinesAnimations && !(anim is ReplaySpinAnimation))
		{
			ShowWinAnimation(anim as AllWinningLinesAnimations, true);
			if (!(StateMachine is AutoSpinSlotsStateMachine))
			{
				GameLogic.UI.CurrentSlotMachineUI.UpdateCredits(User.Credits, false, true);
			}
		}

		if (anim is DoubleExpBannerAnimation)
		{
			GameLogic.UI.ShowBoardBigWin(anim.Duration, BigWinType.DoubleExp);
		}

		if (anim is WinningLineAnimation)
		{
			WinningLine line = (anim as WinningLineAnimation).Line;
			// Borders mode builds an empty mask at full size, copies in only the payline cells for
			// the paid reels, and then focuses by line.
			if (DisplayBordersOnWin)
			{
				//Hack to support static symbols in the borders render display mode.
				MachineMask linemask = new MachineMask();
				for (int i = 0; i < Config.ReelCount; i++)
				{
					linemask.Add(new ReelMask());
				}
				foreach (ReelMask mask in linemask)
				{
					for (int i = 0; i < Config.VisibleSymbolsPerReel; i++)
					{
						mask.Add(false);
					}
				}
				CombineMasks(linemask, line.Payline.Mask, line.Payout.Count);
				
				DisplayBorders(line, linemask, true);
				FocusSymbols(line, FocusLevel.Animation);
			}
			else
			{
				//Hack to support static symbols in the borders render display mode.
				MachineMask linemask = new MachineMask();
				for (int i = 0; i < Config.ReelCount; i++)
				{
					linemask.Add(new ReelMask());
				}
				foreach (ReelMask mask in linemask)
				{
					for (int i = 0; i < Config.VisibleSymbolsPerReel; i++)
					{
						mask.Add(false);
					}
				}


				//Hack to support unordered line payout.
				var matchingSymbols = line.Payout.GetMatchingSymbols();
				
				// Outside borders mode, a cell is marked when its symbol matches any of the
				// payout's matching symbols by name or is a Wild. This lets unordered payouts
				// light the correct cells.
				var symbols = line.Symbols;
				foreach (SymbolWithPosition position in symbols)
				{
					foreach (Symbol s in matchingSymbols)
					{
						if (s.Name == position.Symbol.Name || (position.Symbol.Type == "Wild"))
						{
							linemask[System.Convert.ToInt32(position.x)][System.Convert.ToInt32(position.y)] = true;
						}
					}
				}
				
				DisplayBorders(line, linemask, true);
				FocusSymbols(linemask, FocusLevel.Animation);
			}
			
			ApplyBGDim();
		}
		else if (anim is WinningScatterAnimation)
		{
			WinningScatter scatter = (anim as WinningScatterAnimation).Scatter;
			FocusSymbols(scatter, FocusLevel.Bright);
			ApplyBGDim();
		}
		else if (anim is ShowFreeSpinSummaryDialogAnimation)
		{
			ShowFreeSpinSummaryDialogAnimation fs = anim as ShowFreeSpinSummaryDialogAnimation;
			GameLogic.DisplayFreeSpinDialog(fs.TotalWinnings);
		}
		else if (anim is BonusFragmentGrantExpAnimation)
		{
			// Doobers fly from the progress meter's emitter to DooberTarget, with the count
			// computed by GetNumberOfDoobers from the granting bet.
			if (GameLogic.InMachineProgressionEnabled && GameLogic.ProgressMeter.DooberEmitter != null)
			{
				var bonus = anim as BonusFragmentGrantExpAnimation;
				GameLogic.ProgressMeter.DooberEmitter.Target = DooberTarget;
				int doobers = GetNumberOfDoobers(bonus.Count, bonus.FromBetAmount);
				GameLogic.ProgressMeter.DooberEmitter.Emit(
					doobers,
					0.1f,
					Rect.MinMaxRect(-40, 40, 40, -40));
				if (bonus.TriggerExpBar)
				{
					GameLogic.UI.CurrentSlotMachineUI.UpdateExp(User.Exp, false);
					if (Config.GrantMachineXP)
					{
						GameLogic.UI.CurrentSlotMachineUI.UpdateMachineExp(GetMachineXP(), false);
					}
					SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get("Diamonds_Appear"), 0.4f);
				}
			}
		}
		else if (anim is ExpGrantAnimation)
		{
			var exp = anim as ExpGrantAnimation;
			int doobers = GetNumberOfDoobers(exp.Count, exp.FromBetAmount);
			// The emitter and the flaring symbol are chosen by the granting item's position, read
			// as [reel][row].
			DooberSpawners[System.Convert.ToInt32(exp.Item.Pos.x)][System.Convert.ToInt32(exp.Item.Pos.y)].Emit(
				doobers,
				0.1f,
				Rect.MinMaxRect(-40, 40, 40, -40));
			Reels[System.Convert.ToInt32(exp.Item.Pos.x)].GetSymbolAtRelative(System.Convert.ToInt32(exp.Item.Pos.y)).ShowFlair();
			if (exp.TriggerExpBar)
			{
				GameLogic.UI.CurrentSlotMachineUI.UpdateExp(User.Exp, false);
				if (Config.GrantMachineXP)
				{
					GameLogic.UI.CurrentSlotMachineUI.UpdateMachineExp(GetMachineXP(), false);
				}
				SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get("Diamonds_Appear"), 0.4f);
			}
		}
		else if (anim is ShowMachineLevelUpDialogAnimation)
		{
			var levelUpAnim = (ShowMachineLevelUpDialogAnimation) anim;
			// DailyBonusCreditReward is indexed by rarity minus one, so rarity is treated as
			// 1-based.
			var description = new ToasterConfig
			{
				Title = "Machine Level Up!",
				Description = "Daily bonus reward is now " + levelUpAnim.LevelUp.Level.DailyBonusCreditReward[levelUpAnim.Rarity - 1],
				Image = "ui_machine_level",
				Duration = TimeSpan.FromSeconds(3)
			};
			GameLogic.UI.ShowTopToaster(description);
		}
		else if (anim is ShowMachineLevelUpDooberAnimation)
		{
			// Show doobers
			if (GameLogic.UI.CurrentSlotMachineUI.MachineCreditEmitter != null)
			{
				GameLogic.UI.CurrentSlotMachineUI.MachineCreditEmitter.Emit(
					15,
					0.6f,
					Rect.MinMaxRect(-20, 200, 20, 100));
			}

			// Show roaming number
			if (GameLogic.UI.FlyupTextPrefab != null)
			{
				// The flyup text starts at an offset from the machine credit emitter. Credits are
				// refreshed one second later through Invoke by method name.
				Vector3 pos = GameLogic.UI.CurrentSlotMachineUI.MachineCreditEmitter.transform.position + new Vector3(50, 0, -20);
				var dbl = Instantiate(GameLogic.UI.FlyupTextPrefab, pos, Quaternion.identity) as FlyupText;
				dbl.Fire(((ShowMachineLevelUpDooberAnimation) anim).LevelUp.GrantedCredits.ToString(), pos + new Vector3(0, 50));
			}
			Invoke("UpdateCredits", 1f);
		}
		else if (anim is ShowLevelUpDialogAnimation)
		{
			StopAnimations();
			
			// Show a toaster instead for xp slots.
			if (Config.GrantMachineXP)
			{
				// Wheel spins come from the payout entry at LevelNum - 1; for example, level 5
				// reads index 4. Past the end of the list the reward stays 0. The plural 'spins'
				// is used only for rewards above 1.
				int spinReward = 0;
				int nextLevel = User.Level.LevelNum - 1;
				if (nextLevel < GameConfig.Instance.WheelRewardPayouts.Count)
				{
					var rewardPayout = GameConfig.Instance.WheelRewardPayouts[nextLevel];
					spinReward = (int) rewardPayout.LevelUpSpinReward;
				}

				var pluralSpins = "spin";
				if (spinReward > 1)
				{
					pluralSpins = "spins";
				}
				var description = new ToasterConfig
				{
					Title = "Level Up!",
					Description = string.Format("You've earned {0} {1} on the wheel!", spinReward, pluralSpins),
					Image = "xp_diamond",
					Duration = TimeSpan.FromSeconds(3)
				};
				
				GameLogic.UI.ShowTopToaster(description);
				
				// The toaster does not block, so completion is raised at once. The dialog branch
				// below does not raise it here.
				RaiseAnimationComplete();
			}
			else
			{
				GameLogic.UI.ShowLevelUpDialog((anim as ShowLevelUpDialogAnimation).Level, (anim as ShowLevelUpDialogAnimation).HasNewBet, (anim as ShowLevelUpDialogAnimation).NewBet);	
			}
		}
		else if (anim is ShowSaleDialogAnimation)
		{
			StopAnimations();
			SaleDialog dlg = GameLogic.UI.ShowSaleDialog(null);
			if (dlg != null)
			{
				dlg.OnClosed += RaiseAnimationComplete;
			}
			else
			{
				RaiseAnimationComplete();
			}
		}
		else if (anim is ShowEmailRequestDialogAnimation)
		{
			StopAnimations();
			EmailRequest dlg = EmailRequestManager.Instance.AttemptToCollect();
			if (dlg != null)
			{
				dlg.OnDialogClosed += RaiseAnimationComplete;
			}
			else
			{
				RaiseAnimationComplete();
			}
		}
		else if (anim is ShowHighRollerUnlockAnimation)
		{
			StopAnimations();
			GenericTextDialog dlg = GameLogic.UI.ShowHighRollerUnlockDialog(((ShowHighRollerUnlockAnimation) anim).Config);
			// Autospin is turned off, and completion waits for the dialog to close.
			GameLogic.Autospinning = false;
			dlg.OnClose += RaiseAnimationComplete;
		}
		else if (anim is ShowAchievementCompletedAnimation)
		{
			StopAnimations();
			// The info dialog receives RaiseAnimationComplete as its callback, while autospin
			// stops and credits refresh immediately.
			GameLogic.ShowAchievementInfoDialog(((ShowAchievementCompletedAnimation) anim).Achievement, RaiseAnimationComplete);
			GameLogic.Autospinning = false;
			GameLogic.TriggerEffect(TriggerPoint.AchievementComplete);
			GameLogic.UI.CurrentSlotMachineUI.UpdateCredits(User.Credits, false, false);
		}
		else if (anim is ShowAchievementTierCompletedAnimation)
		{
			Engine.Config.AchievementGroupReward reward = ((ShowAchievementTierCompletedAnimation) anim).AchievementReward;
			StopAnimations();

			GenericTextDialog dlg = GameLogic.UI.ShowGenericTextDialog(reward.RewardText, null, null, true, true, false);
			dlg.OnClose += RaiseAnimationComplete;
		}
		else if (anim is BonusSymbolTriggeredAnimation)
		{
			InstantiatePrefabs(GameLogic.Background.BonusWinPrefabs);
			BonusAnimateSymbols((anim as BonusSymbolTriggeredAnimation).Symbol);
			ApplyBGDim();
		}
		else if (anim is BonusSymbolSetTriggeredAnimation)
		{
			InstantiatePrefabs(GameLogic.Background.BonusWinPrefabs);
			BonusAnimateSymbolSet((anim as BonusSymbolSetTriggeredAnimation).SetSymbols);
			ApplyBGDim();
		}
		else if (anim is BonusFragmentGrantedAnimation)
		{
			if (GameLogic.InMachineProgressionEnabled)
			{
				GameLogic.ProgressMeter.IncrementIndicator();
			}
		}
		else if (anim is BonusFragmentTradeAnimation)
		{
			if (GameLogic.InMachineProgressionEnabled)
			{
				GameLogic.ProgressMeter.Complete();
			}
		}
		else if (anim is BonusFragmentResetAnimation)
		{
			if (GameLogic.InMachineProgressionEnabled)
			{
				GameLogic.ProgressMeter.Reset();
			}
		}
		else if (anim is ApplyStickySymbolsAnimation)
		{
			UpdateStickySymbols((anim as ApplyStickySymbolsAnimation).Stickies, true, true);
		}
		else if (anim is UpdateStickySymbolsAnimation)
		{
			// If any reel already shows a sticky symbol, the update runs with showAnimation true
			// and endOfSpin false. Otherwise only endOfSpin is false.
			bool wasAlreadySticky = false;
			for (int i = 0; i < Config.ReelCount; i++)
			{
				if (reels[i].HasStickySymbol())
				{
					wasAlreadySticky = true;
				}
			}
			
			
			
			if (wasAlreadySticky)
			{
				UpdateStickySymbols((anim as UpdateStickySymbolsAnimation).Stickies, false, false, true);	
			}
			else
			{
				UpdateStickySymbols((anim as UpdateStickySymbolsAnimation).Stickies, false);
			}
		}
		else if (anim is LockStickySymbolsAnimation)
		{
			UpdateStickySymbols((anim as LockStickySymbolsAnimation).Stickies);
		}
		else if (anim is SwapSymbolAnimation)
		{
			var swap = (anim as SwapSymbolAnimation);
			// Swap animations all use the Lotus animation and are staggered by 0.2 seconds per
			// target. The swap sound plays once when there is at least one target.
			for (int i = 0; i < swap.Targets.Count; i++)
			{
				PlaySwapAnimation(swap.Targets[i].x, swap.Targets[i].y, swap.Targets[i].Symbol, "Lotus", i * 0.2f);
			}
			if (swap.Targets.Count > 0)
			{
				SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get("SwapSound"), 1f);
			}
		}
		else if (anim is WaitForBlockingDialog)
		{
			GameLogic.WaitForBlockingDialog();
		}
		else if (anim is ShiftReelsAnimation)
		{
			ShiftReelsAnimation shiftAnim = (anim as ShiftReelsAnimation);
			StopAllSymbolAnimations();
			List<int> shifts = (anim as ShiftReelsAnimation).Shifts;
			
			// The reel with the largest absolute shift is found first; on a tie, the first such
			// reel is kept. Example: shifts [0, 2, -3, 1] give reel 2.
			int biggestShift = 0;
			int biggestShiftReelIndex = -1;
			for (int i = 0; i < shifts.Count; i++)
			{
				if (Math.Abs(shifts[i]) > biggestShift)
				{
					biggestShiftReelIndex = i;
					biggestShift = Math.Abs(shifts[i]);
				}
			}
			
			float delay = 0;
			int nonZeroCounter = 0;
			for (int i = 0; i < shifts.Count; i++)
			{
				if (shifts[i] != 0)
				{
					// The second argument is true for the largest-shift reel and, when shifts are
					// delayed, for every reel after the first non-zero one. With [0, 2, -3, 1]
					// delayed, reel 1 gets delay 0 and false, reel 2 gets 0.4 and true, and reel 3
					// gets 0.8 and true. Undelayed, only reel 2 is true and all delays are 0.
					Reels[i].Shift(shifts[i], (i == biggestShiftReelIndex || nonZeroCounter > 0), delay, nonZeroCounter);
					var reelBGEffects = BGEffects[i];
					foreach (SymbolBGEffect bgEffect in reelBGEffects)
					{
						if (bgEffect != null)
						{
							bgEffect.Display(Math.Abs(shifts[i]), (shifts[i] > 0), GameLogic.Background.ShiftingBGAnimation, delay);
						}
					}
					if (shiftAnim.DelayedShifts)
					{
						delay += 0.4f;
						nonZeroCounter += 1;
					}
				}
			}
		}
		else if (anim is NoShiftReelsAnimation)
		{
		}
		else if (anim is ShowPostWinAd)
		{
			AdManager.Instance.TriggerAdHook("after_bonus_win_resolution", true);
		}
		else if(anim is ResouceGrantAnimation)
		{
			var grantAnimation = anim as ResouceGrantAnimation;
			// The doober spawns at the emitter of the granted cell, shows the resource's sprite
			// and flies to DooberTarget. Its death refreshes the achievement resource display.
			var doober = Instantiate(ResourceGrantDoober, DooberSpawners[grantAnimation.ReelIndex][grantAnimation.ReelPos].transform.position, Quaternion.identity) as Doober;
			doober.GetComponent<tk2dSprite>().SetSprite(grantAnimation.Resource.Name);
			doober.UseTarget(DooberTarget);
			doober.transform.localScale = Vector3.one;
			doober.OnDie += UpdateAchievementResources;

			GameObject effect = null;
			// The effect is the first grant effect whose object name contains the resource name.
			// Without a match, only the doober plays. Resource grant symbols are then cleared on
			// every reel.
			foreach (var grantEffect in ResourceGrantEffects)
			{
				if (grantEffect.name.Contains(grantAnimation.Resource.Name))
				{
					effect = grantEffect;
					break;
				}
			}

			if (effect != null)
			{
				Instantiate(effect, DooberSpawners[grantAnimation.ReelIndex][grantAnimation.ReelPos].transform.position, Quaternion.identity);
			}

			foreach (ReelView reel in Reels)
			{
				reel.ClearResourceGrantSymbols();
			}
		}
		else if (anim is ReplaySpinAnimation)
		{
			// Started on UnityRunner, so StopCoroutine calls on this component do not stop the
			// replay.
			UnityRunner.Instance.StartCoroutine(Replay(anim as ReplaySpinAnimation));
		}
	}

	/// <summary>
	/// Builds one combined mask for all winning lines and scatters, focuses those cells at flash
	/// level, adds win prefabs for the big-win tier, shows the win amount and plays the win sound.
	/// updateWinnings matters only for the Classic UI; Replay passes false.
	/// </summary>
	public void ShowWinAnimation(AllWinningLinesAnimations anim, bool updateWinnings = true)
	{
		MachineMask mask = new MachineMask();
		for (int i = 0; i < Config.ReelCount; i++)
		{
			mask.Add(new ReelMask());
		}
		foreach (ReelMask linemask in mask)
		{
			for (int i = 0; i < Config.VisibleSymbolsPerReel; i++)
			{
				linemask.Add(false);
			}
		}
		
		foreach (WinningLine line in anim.Lines)
		{
			// Single-line machines and unordered payouts mark cells by matching symbol or Wild.
			// Other lines copy their payline mask for the paid reels and, outside borders mode,
			// draw a trail lasting the animation's duration.
			if (Machine is SingleLineSlotMachine || (line.Payout is UnorderedLinePayout))
			{
				//Hack to support unordered line payout.
				var matchingSymbols = line.Payout.GetMatchingSymbols();
				
				var symbols = line.Symbols;
				foreach (SymbolWithPosition position in symbols)
				{
					foreach (Symbol s in matchingSymbols)
					{
						if (s.Name == position.Symbol.Name || (position.Symbol.Type == "Wild"))
						{
							mask[System.Convert.ToInt32(position.x)][System.Convert.ToInt32(position.y)] = true;
						}
					}
				}
			}
			else
			{
				CombineMasks(mask, line.Payline.Mask, line.Payout.Count);
				if (!DisplayBordersOnWin)
				{
					DisplayTrail(line, false, 1f, anim.Duration);
				}
			}
		}
		// Borders are drawn before scatters are added, so scatter cells are focused but get no
		// border. Passing a null line is accepted because DisplayBorders reads the line only when
		// displayWinning is true.
		if (DisplayBordersOnWin)
		{
			DisplayBorders(null, mask);
		}
		foreach (WinningScatter scatter in anim.Scatters)
		{
			foreach (Point2 match in scatter.Matches)
			{
				mask[System.Convert.ToInt32(match.x)][System.Convert.ToInt32(match.y)] = true;
			}
		}
		FocusSymbols(mask, FocusLevel.FlashAnimation);
		switch (anim.BigWin)
		{
			case BigWinType.Not:
				InstantiatePrefabs(GameLogic.Background.StandardWinPrefabs);
				break;
			case BigWinType.BigWin:
				InstantiatePrefabs(GameLogic.Background.BigWinPrefabs);
				break;
			case BigWinType.MegaWin:
				InstantiatePrefabs(GameLogic.Background.MegaWinPrefabs);
				break;
			case BigWinType.EpicWin:
				InstantiatePrefabs(GameLogic.Background.EpicWinPrefabs);
				break;
			case BigWinType.FiveOfAKind:
				InstantiatePrefabs(GameLogic.Background.FiveOfAKindWinPrefabs);
				break;
		}
		if (anim.BigWin != BigWinType.Not)
		{
			// On non-Classic UIs, big wins pass true for the last two ShowBoardWin flags and
			// normal wins pass false. A configured big-win background animation starts from
			// ShowBoardBigWin's callback.
			if (GameLogic.UI.CurrentSlotMachineUI.GetType() == "Classic")
			{
				if (updateWinnings)
				{
					GameLogic.UI.CurrentSlotMachineUI.UpdateWin(anim.Reward, anim.Deltas);
				}
			}
			else
			{
				GameLogic.UI.ShowBoardWin(anim.Reward, anim.Duration, anim.Deltas, true, true);
			}

			if (string.IsNullOrEmpty(GameLogic.Background.BigWinBGAnimation))
			{
				GameLogic.UI.ShowBoardBigWin(anim.Duration, anim.BigWin);
			}
			else
			{
				GameLogic.UI.ShowBoardBigWin(anim.Duration, anim.BigWin, () =>
				{
					PlayBGAnimation(1.2f, GameLogic.Background.BigWinBGAnimation);
				});
			}
		}
		else
		{
			if (GameLogic.UI.CurrentSlotMachineUI.GetType() == "Classic")
			{
				if (updateWinnings)
				{
					GameLogic.UI.CurrentSlotMachineUI.UpdateWin(anim.Reward, anim.Deltas);
				}
			}
			else
			{
				GameLogic.UI.ShowBoardWin(anim.Reward, anim.Duration, anim.Deltas, false, false);
			}
			PlayBGAnimation(1.2f, GameLogic.Background.WinBGAnimation);
		}
		if (!string.IsNullOrEmpty(anim.WinSound))
		{
			GameLogic.DuckBGAudio(SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get(anim.WinSound), 1f));
		}
		ApplyBGDim();
	}

	/// <summary>
	/// The total credit win is split evenly over the first showing and each replay: 900 credits
	/// with 2 replays shows 300 each time. Timeline: 2 s of win and a 1.25 s shake. Each replay
	/// then adds a 1 s spin, 1 s of reel stops, 0.25 s, 2 s of win and a 1.25 s shake. A 2 s fail
	/// animation follows, then the credits refresh.
	/// </summary>
	public IEnumerator Replay(ReplaySpinAnimation replayAnim)
	{
		ShowWinAnimation(replayAnim, false);
		double creditsWon = replayAnim.SpinData.AllWinnings().SumResource("Credits");
		int replays = replayAnim.Replays;

		GameLogic.UI.CurrentSlotMachineUI.UpdateWin(creditsWon/(replays+1), true);

		float pauseDuration = 0f;
		yield return new WaitForSeconds(2f);
		StopAnimations();
		ReplayShake();
		StartReplayShakeAnimation();
		yield return new WaitForSeconds(1.25f + pauseDuration);

		for (int i = 0; i < replays; i++)
		{
			StopReplayShakeAnimation();
			StartReplayAllReels();
			StartReplaySpinAnimation();
			yield return new WaitForSeconds(1f);
			for (int reelIndex = 0; reelIndex < Config.ReelCount; reelIndex++)
			{
				yield return new WaitForSeconds(1f/Config.ReelCount);
				// Reels stop right to left at the spin's final positions, 1/ReelCount seconds
				// apart; with 5 reels the order is 4, 3, 2, 1, 0.
				int reverseReelIndex = Config.ReelCount - reelIndex - 1;
				ReelView reel = Reels[reverseReelIndex];
				reel.CompleteSpinAt(replayAnim.SpinData.Result.FinalPositions[reverseReelIndex]);
			}
			yield return new WaitForSeconds(0.25f);
			GameLogic.UI.CurrentSlotMachineUI.UpdateWin(creditsWon/(replays+1), true);
			StopReplaySpinAnimation();
			ShowWinAnimation(replayAnim, false);
			yield return new WaitForSeconds(2f);
			StopAnimations();
			ReplayShake();
			StartReplayShakeAnimation();
			yield return new WaitForSeconds(1.25f + pauseDuration);
		}
		StopReplayShakeAnimation();
		StartReplayFailAnimation();
		yield return new WaitForSeconds(2f);
		StopReplayFailAnimation();
		yield return new WaitForSeconds(0.1f);
		UpdateCredits();

		if (!string.IsNullOrEmpty(replayAnim.WinSound))
		{
			GameLogic.DuckBGAudio(SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get(replayAnim.WinSound), 1f));
		}
	}

	/// <summary>
	/// Each replay Start method creates its overlay only if the prefab is set, parents it at
	/// Content's origin and plays its clip. The matching Stop method destroys the stored instance.
	/// </summary>
	public void StartReplayShakeAnimation()
	{
		if (ReplayShakeAnimation)
		{
			ReplayShakeAnimationInstance = Instantiate(ReplayShakeAnimation) as GameObject;
			ReplayShakeAnimationInstance.transform.parent = Content.transform;
			Vector3 position = new Vector3(0, 0, 0);
			ReplayShakeAnimationInstance.transform.localPosition = position;
		}
		SlotsAudioManager.Instance.Play(ReplayShakeAudio, 1f);
	}

	public void StopReplayShakeAnimation()
	{
		if (ReplayShakeAnimationInstance)
		{
			Destroy(ReplayShakeAnimationInstance);
		}
	}

	public void StartReplaySpinAnimation()
	{
		if (ReplaySpinAnimation)
		{
			ReplaySpinAnimationInstance = Instantiate(ReplaySpinAnimation) as GameObject;
			ReplaySpinAnimationInstance.transform.parent = Content.transform;
			Vector3 position = new Vector3(0, 0, 0);
			ReplaySpinAnimationInstance.transform.localPosition = position;
		}
		SlotsAudioManager.Instance.Play(ReplaySpinAudio, 1f);
	}
	
	public void StopReplaySpinAnimation()
	{
		if (ReplaySpinAnimationInstance)
		{
			Destroy(ReplaySpinAnimationInstance);
		}
	}

	public void StartReplayFailAnimation()
	{
		if (ReplayFailAnimation)
		{
			ReplayFailAnimationInstance = Instantiate(ReplayFailAnimation) as GameObject;
			ReplayFailAnimationInstance.transform.parent = Content.transform;
			Vector3 position = new Vector3(0, 0, 0);
			ReplayFailAnimationInstance.transform.localPosition = position;
		}
		SlotsAudioManager.Instance.Play(ReplayFailAudio, 1f);
	}
	
	public void StopReplayFailAnimation()
	{
		if (ReplayFailAnimationInstance)
		{
			Destroy(ReplayFailAnimationInstance);
		}
	}

	/// <summary>
	/// Odd-indexed reels shake with direction 1 and even ones with -1, for 1.25 seconds, matching
	/// the shake wait in Replay.
	/// </summary>
	public void ReplayShake()
	{
		for (int i = 0; i < Reels.Count; i++)
		{
			if (i % 2 == 1)
			{
				Reels[i].ShakeReel(1.25f, 1);
			}
			else
			{
				Reels[i].ShakeReel(1.25f, -1);
			}
		}
	}

	void UpdateCredits()
	{
		GameLogic.UI.CurrentSlotMachineUI.UpdateCredits(User.Credits, false, true);
	}
	
	void UpdateAchievementResources()
	{
		var ui = (UILogic) FindObjectOfType(typeof(UILogic));
		ui.CurrentSlotMachineUI.UpdateAchievementResources(User);
	}
	
	/// <summary>
	/// Each instance is parented to Content at local zero and then moved to world position pos when
	/// one is given. Instances are tracked in AddedPrefabs, which StopAnimations destroys and
	/// SetPosition moves. Null or empty arrays and null elements are only logged.
	/// </summary>
	void InstantiatePrefabs(GameObject[] prefabs, Vector3? pos = null)
	{
		if (prefabs != null && prefabs.Length > 0)
		{
			foreach (GameObject prefab in prefabs)
			{
				if (prefab != null)
				{
					GameObject prefabInstance = Instantiate(prefab) as GameObject;
					prefabInstance.transform.parent = Content.transform;
					Vector3 position = new Vector3(0, 0, 0);
					prefabInstance.transform.localPosition = position;
					if (pos != null)
					{
						prefabInstance.transform.position = pos.Value;
					}
					AddedPrefabs.Add(prefabInstance);
				}
				else
				{
					Debug.LogWarning("GameObject[] prefabs Size > 0 is specified but element is empty: " + MachineName);
				}
			}
		}
		else
		{
			Debug.LogWarning("Trying to instantiate an empty/null prefab in machine: " + MachineName);
		}
	}
	
	void PlayBGAnimation(float length, string animation)
	{
		// Does nothing before BuildEffects or when the animation name is empty. Otherwise every
		// background effect plays it for the given length.
		if (BGEffects != null && !string.IsNullOrEmpty(animation))
		{
			foreach (List<SymbolBGEffect> reelBGEffect in BGEffects)
			{
				foreach (SymbolBGEffect bgEffect in reelBGEffect)
				{
					if (bgEffect != null)
					{
						bgEffect.Display(length, true, animation);
					}
				}
			}
		}
	}

	void CancelBGAnimations()
	{
		if (BGEffects != null)
		{
			foreach (List<SymbolBGEffect> reelBGEffect in BGEffects)
			{
				foreach (SymbolBGEffect bgEffect in reelBGEffect)
				{
					if (bgEffect != null)
					{
						bgEffect.CancelAnimation();
					}
				}
			}
		}
	}
	
	private void PlaySwapAnimation(int x, int y, Symbol target, string animation, float delay)
	{
		Reels[x].PlaySwapAnimation(y, target, animation, delay);
	}
	
	public void ShowAllPaylines()
	{
		// The board text lasts 0.1 seconds per payline, matching the spray's pace; for example, 20
		// paylines give 2 seconds. Spin stops the spray by name.
		GameLogic.UI.ShowBoardText("Paylines", Config.Paylines.Count * 0.1f);
		StartCoroutine("PaylineSpray");
	}

	public IEnumerator PaylineSpray()
	{
		foreach (Payline payline in Config.Paylines)
		{
			WinningLine line = new WinningLine()
			{
				Payline = payline
			};
			DisplayTrail(line, false);
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// Times use Time.fixedTime to match the comparison in Update. When the entry comes due, Update
	/// runs its callback only if the entry is still Valid.
	/// </summary>
	public TimerEntry AddTimerEntry(float delta, Action callback)
	{
		TimerEntry entry = new TimerEntry()
		{
			Callback = callback,
			Time = Time.fixedTime + delta
		};
		TimerQueue.Add(entry);
		return entry;
	}

	public void StopSpinning(int reelIndex, bool instant, List<int> anticipationSymbols, SyncReelStopData syncData, bool userStopped = false, AnticipationResults anticipationResults = null, bool respinStop = false, int respinCurve = 0)
	{
		// MinLandingZone is reset when reel 0 stops and is then chained: each reel's
		// CompleteSpinAt receives the value returned by the previous stop and returns the next
		// one, so stops are expected in reel order starting at 0. The target position comes from
		// the state machine's last spin result.
		if (reelIndex == 0)
		{
			MinLandingZone = 0;
		}
		AnimationCurve respinStopCurve = null;
		// A curve index out of range leaves the curve null.
		if (RespinStopCurve.Count > respinCurve)
		{
			respinStopCurve = RespinStopCurve[respinCurve];
		}
		MinLandingZone = Reels[reelIndex].CompleteSpinAt(SlotsStateMachine.LastSpin.Result.FinalPositions[reelIndex], false, anticipationSymbols, syncData, userStopped, anticipationResults, respinStop, respinStopCurve, RespinStopDuration, RespinLandingAnimation, ReplayShakeAudio, MinLandingZone);
	}

	public void SetResourceGrantSymbols(List<List<Resource>> grants)
	{
		for (int i = 0; i < Reels.Count; i++)
		{
			// grants is indexed per reel and must hold at least Reels.Count entries.
			Reels[i].ResourceGrantSymbols = grants[i];
		}
	}

	public void UpdateTeaseSwapSymbols()
	{
		for (int i = 0; i < Reels.Count; i++)
		{
			Reels[i].UpdateTeaseSwapSymbols();
		}
	}
	
	void reelView_OnSpinCompleted(object sender, EventArgs e)
	{
		// IndexOf gives -1 when the sender is not one of the built reels.
		RaiseSpinComplete(reels.IndexOf(sender as ReelView));
	}
	
	void reelView_OnReelTouched(object sender, EventArgs e)
	{
		RaiseReelTouched(reels.IndexOf(sender as ReelView));
	}
	
	void DisplayLine(WinningLine line)
	{
		ClearLines();
		GameObject renderedLine = Instantiate(PaylineRenderer, Vector3.zero, Quaternion.identity) as GameObject;
		Trail lineTrail = renderedLine.GetComponent<Trail>();
		renderedLine.transform.parent = Content.transform;
		renderedLine.transform.localRotation = Quaternion.identity;
		renderedLine.transform.localPosition = Vector3.zero;
		// The trail has Mask.Count + 2 points: the left edge of reel 0 (edge offset 0), the centre
		// of each reel's first marked cell, and the right edge of the last reel (edge offset 2).
		// Five reels give 7 points.
		Trail.Point[] points2 = new Trail.Point[line.Payline.Mask.Count + 2];
		points2[0] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[0], 0, 0), Quaternion.identity);
		for (int i = 0; i < line.Payline.Mask.Count; i++)
		{
			points2[i + 1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[i], i, 1), Quaternion.identity);
			// The win amount appears at reel floor(ReelCount / 2), which is reel 2 for both 5 and
			// 4 reels, at that cell's centre but keeping its own z.
			if (i == Math.Floor(Config.ReelCount/2f))
			{
				PaylineWinDisplay.gameObject.SetActive(true);
				PaylineWinDisplay.text = line.Payout.GetScaledPayout(User.BetAmount, User, line.Multiplier).Count.ToString();
				PaylineWinDisplay.Commit();
				Vector3 pos = ConvertMaskToGlobalPosition(line.Payline.Mask[i], i, 1);
				pos.z = PaylineWinDisplay.transform.localPosition.z;
				PaylineWinDisplay.transform.localPosition = pos;
			}
		}
		points2[line.Payline.Mask.Count + 1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), Quaternion.identity);
		lineTrail.requiredPoints = points2;
		lineTrail.lifeTime = 10f;
		lineTrail.BuildLine();
		
		RenderedLines.Add(renderedLine);
	}
	
	/// <summary>
	/// For each marked cell, a trail object runs once around the cell and then removes itself.
	/// Objects and sequences are tracked so that ClearLines can kill them early.
	/// </summary>
	void DisplayBorders(WinningLine line, MachineMask mask, bool displayWinning = false, float speedScale = 1, float lifeTime = 0)
	{
		if (BorderRenderer == null)
		{
			return;
		}
		
		for (int j = 0; j < mask.Count; j++)
		{
			for (int k = 0; k < mask[j].Count; k++)
			{
				if (mask[j][k])
				{
					GameObject lineObject = Instantiate(BorderRenderer, Vector3.zero, Quaternion.identity) as GameObject;

					if (lifeTime != 0)
					{
						lineObject.GetComponent<Trail>().lifeTime = lifeTime;
					}

					lineObject.transform.parent = Content.transform;
					lineObject.transform.localRotation = Quaternion.identity;
					Sequence seq = new Sequence();

					// The rect's y is the top minus (row + 1) cell heights, which is the cell's
					// lower edge, so origin is the bottom-left corner.
					Rect origin = ConvertMaskIndexToGlobalRect(mask[j], j, k);

					Vector3 left =   new Vector3(origin.x,               origin.y,               0.1f);
					Vector3 right =  new Vector3(origin.x + origin.width,origin.y,               0.1f);
					Vector3 bottom = new Vector3(origin.x + origin.width,origin.y + origin.height,0.1f);
					Vector3 top =    new Vector3(origin.x,               origin.y + origin.height,0.1f);

					// The object starts at the bottom-right corner. The four legs go to
					// bottom-left, top-left, top-right and back to bottom-right, each taking 0.2 /
					// speedScale seconds. The object then waits one second and destroys itself.
					seq.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", left)));
					seq.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", top)));
					seq.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", bottom)));
					seq.Append(HOTween.To(lineObject.transform, 0.2f / speedScale, new TweenParms().Prop("localPosition", right)));
					seq.AppendInterval(1f);
					seq.AppendCallback(() => Destroy(lineObject.gameObject));
					lineObject.transform.localPosition = right;

					if (displayWinning && j == Math.Floor(Config.ReelCount/2f))
					{
						PaylineWinDisplay.gameObject.SetActive(true);
						PaylineWinDisplay.text = line.Payout.GetScaledPayout(User.BetAmount, User, line.Multiplier).Count.ToString();
						PaylineWinDisplay.Commit();
						PaylineWinDisplay.transform.position = Vector3.Lerp(Vector3.zero, new Vector3(origin.x + origin.width / 2, origin.y + origin.height / 2 + 90, PaylineWinDisplay.transform.parent.position.z), 1200 / PaylineWinDisplay.transform.parent.position.z);
					}
					
					RenderedLines.Add(lineObject);
					TrailSequences.Add(seq);
					seq.Play();
				}
			}
		}

	}


	/// <summary>
	/// The trail object starts at the left edge of reel 0, tweens to each reel's marked cell centre
	/// and ends at the right edge of the last reel. Example: 5 reels at speedScale 1 take 0.05 + 4
	/// × 0.1 + 0.05 = 0.5 seconds.
	/// </summary>
	void DisplayTrail(WinningLine line, bool displayWinning = false, float speedScale = 1, float lifeTime = 0)
	{
		GameObject lineObject = Instantiate(PaylineRenderer, Vector3.zero, Quaternion.identity) as GameObject;
		
		if (lifeTime != 0)
		{
			lineObject.GetComponent<Trail>().lifeTime = lifeTime;
		}

		lineObject.transform.parent = Content.transform;
		lineObject.transform.localRotation = Quaternion.identity;
		Trail.Point[] renderPoints = new Trail.Point[line.Payline.Mask.Count + 1];
		lineObject.transform.localPosition = ConvertMaskToGlobalPosition(line.Payline.Mask[0], 0, 0);
		Sequence seq = new Sequence();
		for (int i = 0; i < line.Payline.Mask.Count; i++)
		{
			Vector3 pos = ConvertMaskToGlobalPosition(line.Payline.Mask[i], i);
			renderPoints[i] = new Trail.Point(Content.transform.position + pos, Quaternion.identity);
				seq.Append(HOTween.To(lineObject.transform, i == 0 ? 0.05f/speedScale : 0.1f/speedScale, new TweenParms().Prop("localPosition", pos, false).Ease(EaseType.Linear)));
			if (displayWinning && i == Math.Floor(Config.ReelCount/2f))
			{
				PaylineWinDisplay.gameObject.SetActive(true);
				PaylineWinDisplay.text = line.Payout.GetScaledPayout(User.BetAmount, User, line.Multiplier).Count.ToString();
				PaylineWinDisplay.Commit();
				PaylineWinDisplay.transform.position = Vector3.Lerp(Vector3.zero, new Vector3(pos.x, pos.y + 90, PaylineWinDisplay.transform.parent.position.z), 1200 / PaylineWinDisplay.transform.parent.position.z);
			}
		}
		seq.Append(HOTween.To(lineObject.transform, 0.05f/speedScale, new TweenParms().Prop("localPosition", ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), false).Ease(EaseType.Linear)));
		renderPoints[renderPoints.Length - 1] = new Trail.Point(Content.transform.position + ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2), Quaternion.identity);
		// The final callback checks for null because ClearLines may already have destroyed the
		// object. It snaps the trail to the right edge and stops emission.
		seq.AppendCallback(() => { 
			if (lineObject != null) 
			{ 
				lineObject.transform.localPosition = ConvertMaskToGlobalPosition(line.Payline.Mask[line.Payline.Mask.Count - 1], line.Payline.Mask.Count - 1, 2);
				lineObject.GetComponent<Trail>().endEmit = true;
			} 
		});
		RenderedLines.Add(lineObject);
		TrailSequences.Add(seq);
		seq.Play();
		lineObject.GetComponent<Trail>().requiredPoints = renderPoints;
	}
	
	void FocusSymbols(MachineMask mask, FocusLevel focusLevel)
	{
		// Reel i receives row mask i. Reels missing from the lookup are skipped.
		for (int i = 0; i < mask.Count; i++)
		{
			ReelView reel = Reels[i];
			if (reel != null)
			{
				reel.FocusSymbolsInMask(mask[i], AnimationLibrary, focusLevel, i);
			}
		}
	}

	void FocusSymbols(WinningLine line, FocusLevel focusLevel)
	{
		// Reels within the payout get their payline cells, and reels after Payout.Count get a null
		// mask.
		for (int i = 0; i < line.Payout.Count; i++)
		{
			ReelView reel = Reels[i];
			if (reel != null)
			{
				reel.FocusSymbolsInMask(line.Payline.Mask[i], AnimationLibrary, focusLevel, i);
			}
		}
		for (int i = line.Payout.Count; i < Config.ReelCount; i++)
		{
			ReelView reel = Reels[i];
			if (reel != null)
			{
				reel.FocusSymbolsInMask(null, AnimationLibrary, focusLevel, i);
			}
		}
	}
	
	void FocusSymbols(WinningScatter scatter, FocusLevel focusLevel)
	{
		// Scatter focus works by symbol name on every reel, not by position.
		for (int i = 0; i < Config.ReelCount; i++)
		{
			ReelView reel = Reels[i];
			if (reel != null)
			{
				reel.FocusSymbolsOfName(scatter.Payout.Symbol.Name, focusLevel);
			}
		}
	}
	
	void BonusAnimateSymbols(Symbol symbol)
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			ReelView reel = Reels[i];
			if (reel != null)
			{
				reel.BonusAnimateSymbols(symbol, AnimationLibrary);
			}
		}
	}

	void BonusAnimateSymbolSet(List<Symbol> symbols)
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			ReelView reel = Reels[i];
			// Reel i animates symbols[i], and reels beyond the end of the list are skipped.
			if (reel != null && i < symbols.Count)
			{
				reel.BonusAnimateSymbols(symbols[i], AnimationLibrary);
			}
		}
	}

	void StopAllSymbolAnimations()
	{
		for (int i = 0; i < Reels.Count; i++)
		{
			ReelView reel = Reels[i];
			if (reel != null)
			{
				reel.StopAllSymbolAnimations();
			}
		}
		RemoveBGDim();
	}

	void DimEverything()
	{
		for (int i = 0; i < Reels.Count; i++)
		{
			ReelView reel = Reels[i];
			if (reel != null)
			{
				reel.DimEverything();
			}
		}
		ApplyBGDim();
	}
	
	/// <summary>
	/// Uses the first marked row in the reel's mask and returns Vector3.zero when no row is marked.
	/// Example: ReelRect (-300, 200, 600, 450), 5 reels and 3 rows, reel 2 row 1 with offset 1
	/// gives x = -300 + 240 + 60 = 0 and y = 200 - 150 - 75 = -25.
	/// </summary>
	Vector3 ConvertMaskToGlobalPosition(List<bool> lineMask, int reelNumber, int edgeOffset = 1)
	{
		float reelWidth = ReelRect.z / Config.ReelCount;
		float reelHeight = ReelRect.w / Config.VisibleSymbolsPerReel;
		for (int i = 0; i < lineMask.Count; i++)
		{
			if (lineMask[i])
			{
				Vector3 ret = new Vector3(ReelRect.x + reelWidth * reelNumber + edgeOffset * reelWidth / 2, ReelRect.y - i * reelHeight - reelHeight / 2, -0.15f);
				return ret;
			}
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Uses the first marked row and returns a cell rect whose y is the lower edge. y stays 0 when
	/// no row is marked.
	/// </summary>
	Rect ConvertMaskToGlobalRect(List<bool> lineMask, int reelNumber)
	{
		float reelWidth = ReelRect.z / Config.ReelCount;
		float reelHeight = ReelRect.w / Config.VisibleSymbolsPerReel;
		float x = ReelRect.x + reelWidth * reelNumber;

		float y = 0;
		for (int i = 0; i < lineMask.Count; i++)
		{
			if (lineMask[i])
			{
				y = ReelRect.y - i * reelHeight - reelHeight;
				break;
			}
		}

		return new Rect(x, y, reelWidth, reelHeight);
	}

	/// <summary>
	/// Same rect for a given row index; y stays 0 when that row is not marked.
	/// </summary>
	Rect ConvertMaskIndexToGlobalRect(List<bool> lineMask, int reelNumber, int index)
	{
		float reelWidth = ReelRect.z / Config.ReelCount;
		float reelHeight = ReelRect.w / Config.VisibleSymbolsPerReel;
		float x = ReelRect.x + reelWidth * reelNumber;
		
		float y = 0;
		if (lineMask[index])
		{
				y = ReelRect.y - index * reelHeight - reelHeight;
		}
		
		return new Rect(x, y, reelWidth, reelHeight);
	}
	
	void ClearLines()
	{
		// Sequences are killed before their objects are removed, so no leg or callback runs on a
		// cleared line. Objects with a Trail fade out through Die, and the rest are destroyed.
		foreach (Sequence seq in TrailSequences)
		{
			seq.Kill();
		}
		TrailSequences.Clear();
		foreach (GameObject go in RenderedLines)
		{
			if (go != null && go.GetComponent<Trail>() != null)
			{
				go.GetComponent<Trail>().Die();
			}
			else
			{
				Destroy(go);
			}
		}
		RenderedLines.Clear();
	}


	public void PlayFreespinSound()
	{
		// Transition sounds are loaded by name through LoadAsset and duck the background audio. An
		// empty name plays nothing.
		if (!string.IsNullOrEmpty(GameLogic.Background.FreeSpinTransitionSound))
		{
			GameLogic.DuckBGAudio(SlotsAudioManager.Instance.Play(LoadAsset<AudioClip>(GameLogic.Background.FreeSpinTransitionSound), 1f));
		}
	}

	public void PlayBonusSound()
	{
		if (!string.IsNullOrEmpty(GameLogic.Background.BonusTransitionSound))
		{
			GameLogic.DuckBGAudio(SlotsAudioManager.Instance.Play(LoadAsset<AudioClip>(GameLogic.Background.BonusTransitionSound), 1f));
		}
	}

	public void StopSounds()
	{
		SlotsAudioManager.Instance.Stop();
	}
	
	public event EventHandler OnWaitComplete;
	public void RaiseWaitComplete()
	{
		if (OnWaitComplete != null)
		{
			OnWaitComplete(this, EventArgs.Empty);
		}
	}
	
	public event EventHandler<FreeSpinEventArgs> OnFreeSpin;
	public void RaiseFreeSpin(string tradeSource = null)
	{
		if (OnFreeSpin != null)
		{
			OnFreeSpin(this, new FreeSpinEventArgs(tradeSource));
		}
	}
	
	public event EventHandler OnBonusRound;
	public void RaiseBonusRound()
	{
		if (OnBonusRound != null)
		{
			OnBonusRound(this, EventArgs.Empty);
		}
	}
	
	public event EventHandler OnCannotAffordSpin;
	public void RaiseCannotAffordSpin()
	{
		if (OnCannotAffordSpin != null)
		{
			OnCannotAffordSpin(this, EventArgs.Empty);
		}
	}
	
	public event EventHandler OnAnimationComplete;
	public void RaiseAnimationComplete()
	{
		if (OnAnimationComplete != null)
		{
			OnAnimationComplete(this, EventArgs.Empty);
		}
	}
	
	public void DelayedRaiseAnimationComplete()
	{
		// Raises the same event as RaiseAnimationComplete, with added log output.
		Debug.Log("RAISING ANIMATION COMPLETE");
		if (OnAnimationComplete != null)
		{
			OnAnimationComplete(this, EventArgs.Empty);
			Debug.Log("RAISING ANIMATION COMPLETE");
		}
	}

	/// <summary>
	/// Renders the camera from this view's position and rotation into a temporary 2048 by 1536
	/// render texture and wraps it in a sprite anchored at its centre (1024, 768). The sprite is
	/// placed at this view's position with Content's local z added, made pixel perfect and left
	/// inactive. The camera is deactivated again.
	/// </summary>
	public GameObject TakeSnapshot(Camera cam)
	{
		cam.gameObject.SetActive(true);
		cam.transform.position = transform.position;
		cam.transform.rotation = transform.rotation;
		cam.targetTexture = RenderTexture.GetTemporary((int)2048,(int)1536);
		cam.Render();
		var go = tk2dSprite.CreateFromTexture(cam.targetTexture, tk2dSpriteCollectionSize.ForResolution(1f, (int)(2048), (int)(1536)), new Rect(0,0,2048,1536), new Vector2(1024, 768));
		go.transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z + Content.transform.localPosition.z);
		go.GetComponent<tk2dSprite>().MakePixelPerfect();
		go.SetActive(false);
		cam.gameObject.SetActive(false);
		return go;
	}
	
	public void SaveUser()
	{
		UserManager.Instance.Save(false);
	}
	
	IEnumerator DelaySave()
	{
		// Waits for ten end-of-frame points before saving.
		for (int i = 0; i < 10; i++)
		{
			yield return new WaitForEndOfFrame();
		}
		UserManager.Instance.Save(false);
	}

	void ApplyBGDim()
	{
		if (BGDim != null)
		{
			BGDim.SetActive(true);
		}
	}
	
	void RemoveBGDim()
	{
		if (BGDim != null)
		{
			BGDim.SetActive(false);
		}
	}

	public void WipeStickySymbols()
	{
		for (int i = 0; i < Config.ReelCount; i++)
		{
			reels[i].WipeStickySymbols();
		}
	}

	public void UpdateStickySymbols(List<StickySymbolBuff> stickies, bool endOfSpin = true, bool dimmable = false, bool showAnimation = false)
	{
		// The first buff's type decides how every reel is handled, so the list is expected to hold
		// a single kind; an empty list returns at once. Each reel gets only the buffs whose X
		// equals its index and starts 0.05 seconds after the previous reel, so reel 4 starts at
		// 0.2 seconds.
		if (stickies.Count == 0)
		{
			return;
		}

		bool meltingSound = false;

		if (stickies[0] is MeltingStickySymbolBuff && dimmable)
		{
			DimEverything();
		}

		for (int i = 0; i < Config.ReelCount; i++)
		{
			List<StickySymbolBuff> reelSticky = new List<StickySymbolBuff>();
			foreach (StickySymbolBuff sticky in stickies)
			{
				if (sticky.X == i)
				{
					reelSticky.Add(sticky);
				}
			}

			if (stickies[0] is MeltingStickySymbolBuff)
			{
				var buff = stickies[0] as MeltingStickySymbolBuff;
				// The symbols and clear pattern come from the current screen's config through
				// GameLogic, not from this instance.
				var symbols = (GameLogic.CurrentScreen as SlotMachineView).Config.Symbols;
				var clearPattern = (GameLogic.CurrentScreen as SlotMachineView).Config.StickyClearPattern;
				// The pattern's third colon field, if present, otherwise its second, is the number
				// of clear symbols: 'a:3' gives 3 and 'a:3:5' gives 5. Each clear symbol is the
				// one named after the stuck symbol's respin animation or, without one, Wild0,
				// Wild1 and so on. A name that is not found adds null.
				var patternStructure = clearPattern.Split(':');
				int max = 0;
				if (patternStructure.Length > 2 && patternStructure[2] != null)
				{
					max = Convert.ToInt32(patternStructure[2]);
				}
				else
				{
					max = Convert.ToInt32(patternStructure[1]);
				}
				List<Symbol> clearSymbols = new List<Symbol>();
				for (int j = 0; j < max; j++)
				{
					if (buff.StuckSymbol.RespinAnimation != null && buff.StuckSymbol.RespinAnimation != string.Empty)
					{
						clearSymbols.Add(symbols.Find(s => (s.Name == buff.StuckSymbol.RespinAnimation)));
					}
					else
					{
						clearSymbols.Add(symbols.Find(s => (s.Name == "Wild" + j)));
					}
				}
				
				reels[i].MeltingStickySymbols(reelSticky, i * 0.05f, clearSymbols, endOfSpin, showAnimation, MeltingAnimation);

				if (showAnimation)
				{
					// With showAnimation set, the reel speed changes to 40 after the melt starts.
					reels[i].ChangeReelSpeeds(40);
				}
			}
			else if (stickies[0] is SyncHiddenSymbolBuff)
			{
				// The cloud reveal sound plays only for sync-hidden buffs, and only once after all
				// reels are processed.
				meltingSound = true;
				reels[i].ShowSyncHiddenSymbols(reelSticky, i * 0.05f);
			}
			else if (stickies[0] is SuperStackSymbolBuff)
			{
				// Special case is handled elsewhere in the pipeline
			}
			else if (stickies[0] is SuperSymbolReplaceBuff)
			{
				// Special case is handled by the reel
			}
			else if (stickies[0] != null)
			{
				reels[i].StickySymbols(reelSticky, i * 0.05f);
			}
		}
		
		if (meltingSound)
		{
			SlotsAudioManager.Instance.Play(GameLogic.AudioReferences.Get("CloudReveal"), 0.25f);
		}
	}
	
	public void SetPosition(string position, bool animate = true)
	{
		Vector3 target;
		Vector3 tutorialOffset;
		// f measures aspect between a phone ratio and a tablet ratio. Height/width is capped at
		// 0.75, and f is used only when above 0. Example: 1920×1080 gives 0.5625 and f = -0.5, so
		// TournamentPosition is used. 2048×1536 gives 0.75 and f = 1, the tablet position. A ratio
		// of 0.6875 gives f = 0.5, halfway between them.
		float m = (float)Screen.height / (float)Screen.width;
		float phoness = 0.625f;
		float maxm = 0.75f;
		if (m > maxm)
		{
			m = maxm;
		}
		float f = (m - phoness) / (maxm - phoness);

		switch (position)
		{
			case SCREEN_POSITION_TOURNAMENT:
			{
				target = TournamentPosition;
				if (f > 0)
				{
					target = Vector3.Lerp(TournamentPosition, TabletTournamentPosition, f);
				}
				tutorialOffset = new Vector3(-172, 0, 0);
				break;
			}
			default:
			{
				target = DefaultPosition;
				tutorialOffset = new Vector3(0, 0, 0);
				break;
			}
		}

		if (animate)
		{
			// Animated moves tween this view and every added prefab over half a second; otherwise
			// positions are set directly. Added prefabs receive the tutorial offset as their local
			// position.
			HOTween.To(transform, 0.5f, new TweenParms().Prop("localPosition", target));

			// and tutorial popups in world space
			foreach (GameObject go in AddedPrefabs)
			{
				HOTween.To(go.transform, 0.5f, new TweenParms().Prop("localPosition", tutorialOffset));
			}
		}
		else
		{
			transform.localPosition = target;
			foreach (GameObject go in AddedPrefabs)
			{
				go.transform.localPosition = tutorialOffset;
			}
		}
	}

	public T LoadAsset<T>(string assetName) where T : UnityEngine.Object
	{
		// Reference lookups use only the part after the last '/', while Resources.Load gets the
		// full path. Example: 'Audio/Sfx/Boom' looks up 'Boom' in AudioReferences and falls back
		// to Resources.Load('Audio/Sfx/Boom').
		string name = assetName;
		int i = name.LastIndexOf('/');
		if (i >= 0)
		{
			name = assetName.Substring(i + 1);
		}
		if (PrefabReferences != null && typeof(T) == typeof(GameObject) && PrefabReferences.Contains(name))
		{
			return PrefabReferences.Get(name) as T;
		}
		else if (AudioReferences != null && typeof(T) == typeof(AudioClip) && AudioReferences.Contains(name))
		{
			return AudioReferences.Get(name) as T;
		}
		else
		{
			return Resources.Load<T>(assetName);
		}
	}

	#region Stats Logging

	/// <summary>
	/// Log manual or autospin stat.
	/// </summary>
	private void LogSpinStat()
	{
		// The resource name is the machine name plus a suffix, chosen by GameLogic.Autospinning at
		// the moment Spin runs.
		if (GameLogic.Autospinning)
		{
			// Log autospin stat
			User.UpdateResource(new Resource()
			{
				Name = MachineName + "_AutoSpinCountSession",
				Count = 1
			});
		}
		else
		{
			// Log manual spin stat
			User.UpdateResource(new Resource()
			{
				Name = MachineName + "_ManualSpinCountSession",
				Count = 1
			});
		}
	}

	#endregion

	void OnDestroy()
	{
		// Returns early when UI is null, leaving the other references as they are. Otherwise the
		// machine UI is destroyed and references to scene objects and built effect lists are
		// cleared.
		if (UI == null)
		{
			return;
		}
		UI.DestroyMachineUI();
		SymbolBGEffectPrefab = null;
		AnimationLibrary = null;
		Content = null;
		PaylineWinDisplay = null;
		PaylineRenderer = null;
		BorderRenderer = null;
		StaticPaylineRenderer = null;
		GameLogic = null;
		DooberSpawnerPrefab = null;
		DooberTarget = null;
		HighlightEffect = null;
		BGDim = null;
		SwapAnimationDoober = null;
		SyncHiddenPrefab = null;
		ResourceGrantDoober = null;
		ResourceGrantEffects = null;
		UI = null;
		DooberSpawners = null;
		BGEffects = null;
		SymbolHighlights = null;
		ReelHighlights = null;
		SuperSymbolHighlights = null;
	}
	
	private PrefabReferences PrefabReferences;
	private AudioClipReferences AudioReferences;
	public SlotConfig Config;
	private User User;
	/// <summary>
	/// Pending delayed callbacks, created in Start and drained by Update.
	/// </summary>
	private List<TimerEntry> TimerQueue;
	private bool dragging = false;
	private Vector3 lastWorldTouch;
	/// <summary>
	/// Total drag in symbols since the last press, undone by the snap-back tween.
	/// </summary>
	private float dragDelta = 0;
	private List<ReelView> reels;
	/// <summary>
	/// Up to ten recent drag speed samples, in reel heights per second.
	/// </summary>
	private List<float> dragVelocity = new List<float>();
	private List<Tweener> DragTweens = new List<Tweener>();
	/// <summary>
	/// Instances created by InstantiatePrefabs, destroyed by RemoveAddedPrefabs and repositioned by
	/// SetPosition.
	/// </summary>
	private List<GameObject> AddedPrefabs = new List<GameObject>();
	/// <summary>
	/// RenderedLines and TrailSequences are filled by the line and border drawers and are emptied
	/// together by ClearLines.
	/// </summary>
	private List<GameObject> RenderedLines = new List<GameObject>();
	private List<Sequence> TrailSequences = new List<Sequence>();
	/// <summary>
	/// The per-cell lists below are built by BuildEffects. All are indexed [reel][row] except
	/// ReelHighlights, which is per reel, and SuperSymbolHighlights, which is indexed [size - 1].
	/// </summary>
	private List<List<DooberEmitter>> DooberSpawners;
	private List<List<SymbolBGEffect>> BGEffects;
	private List<List<Highlight>> SymbolHighlights;
	private List<Highlight> ReelHighlights;
	private List<List<Highlight>> SuperSymbolHighlights;
	public bool DisableClipping;
	private GameObject ReplayShakeAnimationInstance;
	private GameObject ReplaySpinAnimationInstance;
	private GameObject ReplayFailAnimationInstance;
	
	private Vector3 DefaultPosition;
	private Vector3 TournamentPosition;
	private Vector3 TabletTournamentPosition;
	/// <summary>
	/// SetPosition treats any value other than the tournament string as the default position.
	/// </summary>
	public const string SCREEN_POSITION_DEFAULT = "default";
	public const string SCREEN_POSITION_TOURNAMENT = "tournament";

	public GameObject ReplayShakeAnimation;
	public GameObject ReplaySpinAnimation;
	public GameObject ReplayFailAnimation;
	
	public AudioClip ReplayShakeAudio;
	public AudioClip ReplaySpinAudio;
	public AudioClip ReplayFailAudio;

	public GameObject MeltingAnimation;
	public GameObject RespinLandingAnimation;
	public GameObject RespinMachineAnimation;
	private GameObject RespinMachineAnimationInstance;
	public AudioClip RespinMachineAudio;
	/// <summary>
	/// Carried from one reel stop to the next in StopSpinning and reset to 0 when reel 0 stops.
	/// </summary>
	private int MinLandingZone;
}
