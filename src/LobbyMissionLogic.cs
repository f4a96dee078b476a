/*
 * Runs the mission lobby. BuildPages places one card per stage along a path and draws two lines:
 * the whole route, and the part already unlocked. It then scrolls so the relevant stage sits
 * mid-screen. When a stage was just completed, AnimateStageCompletion shows its rewards, marks the
 * card completed, scrolls to and activates the next card, and draws the segment joining them. It
 * then opens a mission-choice dialog or starts the single eligible mission. Stage clicks, the
 * hourly bonus button and the free play button all end in BeginFadeOut, while Update hides cards
 * scrolled out of view every frame.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using DigitalRuby.FastLineRenderer;

using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;

using UnityEngine;
using Engine;

public class LobbyMissionLogic : LobbyOrthoLogic
{
	public FastLineRenderer LineRenderer;
	public Transform StageCardRoot;
	public List<GameObject> StageCardPrefabs;
	/// <summary>
	/// Keyed by stage ID; filled in BuildPages and read by the completion animation and
	/// ToggleVisibleElements, which finds the following card by looking up ID + 1.
	/// </summary>
	public Dictionary<int, StageCard> StageCards = new Dictionary<int, StageCard> ();
	
	public GameObject rewardInfo;
	public tk2dTextMesh CreditReward;
	public tk2dTextMesh UpgradeTokenReward;
	public tk2dTextMesh EnergyReward;
	public tk2dTextMesh NextBonusText;
	public tk2dSprite CreditRewardSprite;
	public tk2dSprite UpgradeTokenRewardSprite;
	public tk2dSprite EnergyRewardSprite;
	public tk2dUIItem HourlyBonusMachineButton;
	public tk2dUIItem FreePlayButton;
	public List<GameObject> InteractionBlocks;
	public tk2dTextMesh SecondaryResource;
	protected RepeatingContainer m_repeatingContainer;
	public GameObject PathJoiner;
	protected FastLineRendererProperties m_props;
	private double energy;
	/// <summary>
	/// The setter rewrites the label, so tweening this property by name in UpdateSecondaryResource
	/// animates the displayed count.
	/// </summary>
	public double Energy {
		get { return energy; }
		set { energy = value; UpdateEnergyText(energy); }
	}
	/// <summary>
	/// True while AnimateStageCompletion runs; UpdateDailyBonusTimer checks it to keep
	/// RateAppPostBonusUI hidden during that flow.
	/// </summary>
	protected bool StageCompletionFlowActive;
	public List<tk2dSprite> FadeOutOverlays;
	public AudioClip LaunchButtonSound;
	/// <summary>
	/// Default fade length in seconds, and also how long LoadMissionMachine waits before starting
	/// the mission.
	/// </summary>
	protected const float FadeOutTime = 0.5f;
	
	public override void Start ()
	{
		base.Start ();
		
		MissionUtil.ResetCurrentEnergyCost ();
		
		if (HourlyBonusMachineButton != null)
		{
			HourlyBonusMachineButton.OnClick += BonusMachineButton_OnClick;
		}
		
		if(FreePlayButton != null)
		{
			FreePlayButton.OnClick += FreePlayButton_OnClick;
		}
		
		if(SecondaryResource != null)
		{
			ResourceConfig resConfig = PlatformConstants.GetConfig<ResourceConfig> ();
			if (resConfig != null)
			{
				// Assigning through the property also writes the formatted value into
				// SecondaryResource.
				Energy = UserManager.Instance.User.GetResource (resConfig.ResourceName).Count;
			}
		}
	}

	/// <summary>
	/// Expects a non-empty stage list, and every stage needs at least one path point flagged
	/// IsCard, since First is called on it here and in later methods.
	/// </summary>
	public override void BuildPages ()
	{
		List<Stage> stages = StageManager.Instance.Stages;
		Stage lastStage = stages [stages.Count - 1];
		
		// reset the camera's scroll bounds
		// right bound is set to the last coordinate of path data in the list of stages
		m_repeatingContainer = FindObjectOfType<RepeatingContainer> ();
		// The scrollable length is the x of the final path point of the final stage.
		m_repeatingContainer.SetLength (lastStage.PathData.Last ().Coords.x);
		List<Vector3> completedPaths = new List<Vector3> ();
		List<Vector3> allPaths = new List<Vector3> ();
		
		/// initialize each card 
		/// build the path array
		Stage lastCompletedStage = StageManager.Instance.LastCompletedStage;
		foreach (Stage stage in stages)
		{
			// The prefab is picked by the stage type's integer value, so StageCardPrefabs must be
			// ordered to match that enum.
			GameObject card = Util.InstantiateOnParent (StageCardPrefabs[(int)stage.Type], StageCardRoot);
			Vector2 cardPos = stage.PathData.First (path => path.IsCard).Coords;
			card.transform.localPosition = cardPos;
			StageCard sCard = card.GetComponent<StageCard> ();
			
			Stage.StageState? oldState = null;

			// The just-completed stage starts its card as Active so it can animate to Completed,
			// and the stage right after it starts as Unknown so it can animate to Active later;
			// other stages pass null.
			if(lastCompletedStage != null)
			{
				if (lastCompletedStage.ID == stage.ID)
					oldState = Stage.StageState.Active;
				else if (lastCompletedStage.ID == stage.ID - 1)
					oldState = Stage.StageState.Unknown;
			}

			sCard.Init (stage, oldState);

			sCard.OnClick += OnStageClicked;		
			StageCards [stage.ID] = sCard;
			// With nothing just completed, the first stage reported Active becomes the one to
			// center the view on.
			if (lastCompletedStage == null && StageManager.Instance.GetCurrentState (stage) == Stage.StageState.Active)
			{
				lastCompletedStage = stage;
			}
			foreach (StagePathData p in stage.PathData)
			{
				allPaths.Add (new Vector3 (p.Coords.x, p.Coords.y));
				// A point is drawn bright when its stage is not Locked and has no pending
				// transition, or when its card starts as Active. The stage after a completion
				// (Unknown) is left out, because its leading segment is drawn by the animation.
				if ((oldState == null && StageManager.Instance.GetCurrentState (stage) != Stage.StageState.Locked) ||
					(oldState != null && oldState != Stage.StageState.Unknown))
					completedPaths.Add( new Vector3 (p.Coords.x, p.Coords.y));

				// Every non-card path point gets a joiner object at the same local position.
				if (p.IsCard == false && PathJoiner != null)
				{
					GameObject joiner = Util.InstantiateOnParent (PathJoiner, StageCardRoot);
					joiner.transform.localPosition = p.Coords;
				}
			}
		}
		
		// Falls back to the last stage when no stage was completed or found Active.
		if (lastCompletedStage == null)
			lastCompletedStage = lastStage;

		// set the last completed stage to be visible
		// and center it in the middle of the visible area
		float newX = Math.Max (lastCompletedStage.PathData.First (path => 
		                                                          path.IsCard).Coords.x - ScrollArea.VisibleAreaLength / 2.0f, 0);
		// The card is centered by offsetting half the visible width and clamping at 0. For
		// example, card x 100 with visible length 56 gives newX 72 and a container x of -72, while
		// card x 10 clamps to 0.
		PageContainer.transform.localPosition = new Vector3 (-newX, PageContainer.transform.localPosition.y, PageContainer.transform.localPosition.z);
		
		// Reads StageManager's value, not the local variable, which may have been replaced by the
		// Active-stage fallback above.
		if (StageManager.Instance.LastCompletedStage != null)
		{
			// Interaction blocks stay active for the whole completion animation and are switched
			// off at its end.
			if(InteractionBlocks != null)
			{
				foreach(GameObject go in InteractionBlocks)
				{
					go.SetActive(true);
				}
			}
			StartCoroutine (AnimateStageCompletion (StageManager.Instance.LastCompletedStage));
		}

		Renderer lineRenderer = LineRenderer.gameObject.GetComponent<Renderer>();
		// Takes the renderer's material instance and enables the DISABLE_CAPS shader keyword on
		// it.
		LineRenderer.Material = lineRenderer.material;
		LineRenderer.Material.EnableKeyword("DISABLE_CAPS");
		m_props = new FastLineRendererProperties ();
		m_props.Radius = 0.5f;
		m_props.LineJoin = FastLineRendererLineJoin.None;
		Vector3 scale = LineRenderer.gameObject.transform.lossyScale;
		// Path coordinates are in card space; multiplying by the line renderer's lossy scale
		// brings them into its space.
		allPaths = allPaths.Select (point => Vector3.Scale (point, scale)).ToList ();
		completedPaths = completedPaths.Select (point => Vector3.Scale (point, scale)).ToList ();
		
		// The full route is added first in the darker color, then the unlocked part in the
		// brighter one; Apply pushes both lines to the renderer.
		m_props.Color = new Color (0.0f, 0.3529412f, 0.46666667f, 1.0f);
		LineRenderer.AddLine (m_props, allPaths, _props => {});
		m_props.Color = new Color (0.0f, 0.7098039f, 0.996078443f, 1.0f);
		LineRenderer.AddLine (m_props, completedPaths, _props => {});
		LineRenderer.Apply (false);
	}
	
	/// <summary>
	/// The timing is a chain of waits: show rewards, wait 1 s, complete the old card, wait 1 s,
	/// scroll or activate the next card, and draw the joining path. It then waits 2 s, slides the
	/// panel away, waits 1 s and moves on to mission selection.
	/// </summary>
	protected IEnumerator AnimateStageCompletion(Stage oldStage)
	{
		HourlyBonusMachineButton.gameObject.SetActive (false);
		StageCompletionFlowActive = true;

		// The reward panel is shown only when CreditReward is assigned. All three reward rows are
		// hidden first, then only the kinds present in Rewards are revealed.
		if (CreditReward != null && CreditReward.gameObject != null)
		{
			rewardInfo.SetActive (true);
			CreditReward.gameObject.SetActive (false);
			CreditRewardSprite.gameObject.SetActive(false);

			EnergyReward.gameObject.SetActive (false);
			EnergyRewardSprite.gameObject.SetActive(false);
			UpgradeTokenReward.gameObject.SetActive(false);
			UpgradeTokenRewardSprite.gameObject.SetActive(false);
			// Rewards come from StageManager's LastCompletedStage, which is the same stage
			// BuildPages passes in as oldStage.
			foreach(Resource res in StageManager.Instance.LastCompletedStage.Rewards)
			{
				switch(res.Name)
				{
				case "Energy":
					EnergyReward.gameObject.SetActive(true);
					EnergyRewardSprite.gameObject.SetActive(true);
					EnergyReward.text = "+" + Util.CreditFormat(res.Count, false, false, Util.DecimalFormat.NoDecimals);
					break;
				case "UpgradeTokens":
					UpgradeTokenReward.gameObject.SetActive(true);
					UpgradeTokenRewardSprite.gameObject.SetActive(true);
					UpgradeTokenReward.text = "+" + Util.CreditFormat(res.Count, false, false, Util.DecimalFormat.NoDecimals);			
					break;
				case "Credits":
					CreditReward.gameObject.SetActive(true);
					CreditRewardSprite.gameObject.SetActive(true);
					CreditReward.text = "+" + Util.CreditFormat(res.Count, false, false, Util.DecimalFormat.NoDecimals);	
					break;
				default:
					break;
				}
			}			
			// Slides the panel to its local origin over 1.5 s; the later tween returns it to y
			// -105 and deactivates it.
			HOTween.To(rewardInfo.transform, 1.5f, new TweenParms().Ease (EaseType.EaseOutQuad).Prop ("localPosition", new Vector3 (0.0f, 0.0f, 0), false));
		}
		yield return new WaitForSeconds(1f);
		RateAppPostBonusUI.gameObject.SetActive (false);
		// play the transitional animation
		StageCards [oldStage.ID].TransitionToState(Stage.StageState.Completed);
		
		// The next-stage steps need both the stage data and its card for ID + 1.
		if (StageManager.Instance.StagesByID.ContainsKey (oldStage.ID + 1) && StageCards.ContainsKey (oldStage.ID + 1))
		{
			yield return new WaitForSeconds(1f);
			Stage nextStage = StageManager.Instance.StagesByID [oldStage.ID + 1];
			StageCard nextCard = StageCards[oldStage.ID + 1];
			float resultX = Math.Max (nextStage.PathData.First (
													path => path.IsCard).Coords.x - ScrollArea.VisibleAreaLength / 2.0f, 0);
			
			// When no scroll is needed the next card activates at once. Otherwise it activates
			// when the 2.5 s scroll tween finishes, while this coroutine resumes after 1.5 s.
			if (resultX > 0)
			{	
				HOTween.To (PageContainer, 2.5f, 
							new TweenParms().Ease (EaseType.EaseOutQuad).Prop ("localPosition", 
												new Vector3 (-resultX, PageContainer.transform.localPosition.y, PageContainer.transform.localPosition.z), false)
							.OnComplete (delegate(TweenEvent t) {
												nextCard.TransitionToState(Stage.StageState.Active);
												}));
				yield return new WaitForSeconds(1.5f);
				
			}
			else
			{
				nextCard.TransitionToState(Stage.StageState.Active);	
			}
			Vector3 scale = LineRenderer.gameObject.transform.lossyScale;
			
			
			// render the path between last point of the old stage and first point of the new stage
			List<Vector3> points = new List<Vector3> ();

			// SkipWhile keeps the old stage's card point and every point after it.
			IEnumerable<Vector3> oldStagePoints = oldStage.PathData.SkipWhile (pathElem => !pathElem.IsCard)
				.Select (pathElem => Vector3.Scale (pathElem.Coords, scale));
			
			points.AddRange (oldStagePoints);
			
			bool cardFound = false;
			// Yields points up to and including the first card, because the flag is read before it
			// is updated. For [A, B, Card, C], A and B pass, Card passes (tmp is true) and sets
			// the flag, and C stops the sequence.
			IEnumerable<Vector3> newStagePoints = nextStage.PathData.TakeWhile (pathElem => {
				bool tmp = !cardFound;
				cardFound = pathElem.IsCard;
				return tmp;
			}).Select (pathElem => Vector3.Scale(pathElem.Coords, scale));
			
			points.AddRange (newStagePoints);
			
			m_props.Color = new Color (0.0f, 0.7019608f, 0.92941177f, 1.0f);
			LineRenderer.AddLine (m_props, points, _props => {});
			LineRenderer.Apply (false);
			
			yield return new WaitForSeconds (2.0f);
			HOTween.To (rewardInfo.transform, 1.5f, new TweenParms().Ease (EaseType.EaseOutQuad).Prop ("localPosition", new Vector3 (0.0f, -105.0f, 0), false)
						.OnComplete (delegate(TweenEvent t){
							rewardInfo.SetActive(false);
							HourlyBonusMachineButton.gameObject.SetActive(true);
							}));
			yield return new WaitForSeconds(1f);
			
			// With more than one eligible mission the player chooses in a dialog; otherwise the
			// stats logger starts the only mission and the machine is loaded.
			List<Mission> missions = nextStage.GetEligibleMissions();
			if (missions.Count() > 1)
			{
				MissionCompleteDialog dialog = UI.DialogManager.CreateAndQueueDialog<MissionCompleteDialog>("MissionCompleteDialog");
				dialog.Init (StageManager.Instance.LastCompletedStage, MissionManager.Instance.LastCompletedMission, nextStage);
				dialog.OnMissionSelect += () =>
				{
					UnityRunner.Instance.StartCoroutine( BeginFadeOut(LobbyMissionLogic.FadeOutTime) );

				};
				// Clearing LastCompletedStage makes stage cards clickable again, since
				// OnStageClicked requires it to be null.
				StageManager.Instance.LastCompletedStage = null;
			}
			else
			{
				LogMissionAutoSelectStats(oldStage);
				StartCoroutine (LoadMissionMachine(missions[0]));
			}

		}
		else
		{
			// With no following stage, the reward panel just stays up for 5 s before sliding away.
			yield return new WaitForSeconds(5f);

			HOTween.To (rewardInfo.transform, 1.5f, new TweenParms().Ease (EaseType.EaseOutQuad).Prop ("localPosition", new Vector3 (0.0f, -105.0f, 0), false)
			           .OnComplete (delegate(TweenEvent t){
				rewardInfo.SetActive(false);
				HourlyBonusMachineButton.gameObject.SetActive(true);
			}));
		}
		
		if(InteractionBlocks != null)
		{
			foreach(GameObject go in InteractionBlocks)
			{
				go.SetActive(false);
			}
		}
		StageCompletionFlowActive = false;
	}
	
	/// <summary>
	/// Clicks do nothing unless they hit the active stage and no completion is pending.
	/// </summary>
	protected void OnStageClicked (Stage stage)
	{
		// only interactive for current card index
		if (stage.ID == StageManager.Instance.GetActiveStage()?.ID && StageManager.Instance.LastCompletedStage == null)
		{
			StatsManager.Instance.LogEvent(
				"selectStage",
				new Dictionary<string, object>
			{
				{ "stage", stage.ID }
			});
			List<Mission> missions = stage.GetEligibleMissions();
			if (missions.Count() > 1)
			{
				MissionSelectDialog dialog = UI.DialogManager.CreateAndQueueDialog<MissionSelectDialog>("MissionSelectDialog");
				dialog.Init (stage);
				dialog.OnMissionSelect += () =>
				{
					UnityRunner.Instance.StartCoroutine( BeginFadeOut(LobbyMissionLogic.FadeOutTime) );
				};
			}
			else
			{
				StartCoroutine (LoadMissionMachine(missions[0]));	
			}
			
		}		
	}
	
	/// <summary>
	/// Reads LastCompletedStage before clearing it at the end, so it has to run before anything
	/// else resets that value. An early return, when there is no completed mission, leaves it set.
	/// </summary>
	private void LogMissionAutoSelectStats (Stage oldStage)
	{
		Stage nextStage = StageManager.Instance.StagesByID [oldStage.ID + 1];
		Mission completedMission = MissionManager.Instance.LastCompletedMission;
		Stage completedStage = StageManager.Instance.LastCompletedStage;
		if (completedMission == null)
		{
			return;
		}
		MissionData missionData = MissionManager.Instance.GetMissionData (
			UserManager.Instance.User,
			completedMission);
		// Each reward figure is the sum of all reward entries with that name, or 0 when there are
		// none.
		Dictionary<string, object> stats = new Dictionary<string, object>
		{
			{ "completed_stage", completedStage.ID },
			{ "next_stage", nextStage.ID },
			{ "completed_machine", completedMission.Machine },
			{ "completed_mission_type", completedMission.Type },
			{ "completed_goal_value", missionData.Goal },
            { "reward_credits",  completedStage.Rewards.Where(resource => resource.Name == "Credits").Sum(resource => resource.Count) },
            { "reward_energy",  completedStage.Rewards.Where(resource => resource.Name == "Energy").Sum(resource => resource.Count) },
            { "reward_upgradeTokens", completedStage.Rewards.Where(resource => resource.Name == "UpgradeTokens").Sum(resource => resource.Count) }
		};
		// Symbol-collection missions add their symbol and payline-only flag to the event.
		if (completedMission is CollectSymbolsMission)
		{
			CollectSymbolsMission mission = completedMission as CollectSymbolsMission;
			stats["completed_symbol"] = mission.Symbol;
			stats["completed_is_payline_only"] = mission.OnlyOnWin;
		}
		StatsManager.Instance.LogEvent (
			"missionCompleteDialogView",
			stats);
		List<Mission> autoMissions = nextStage.GetEligibleMissions ();
		StageManager.Instance.LastCompletedStage = null;

		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{ "machine", autoMissions [0].Machine }
		};

		if (autoMissions[0] != null)
		{
			// Starts the auto-selected mission and logs its stage, type, progress and goal.
			MissionManager.Instance.StartMission (autoMissions[0]);
			parameters["stage"] = autoMissions[0].Stage.ID;
			MissionData autoMissionData = MissionManager.Instance.GetMissionData(
				UserManager.Instance.User,
				autoMissions[0]);
			parameters["mission_type"] = autoMissions[0].Type;
			parameters["current_value"] = autoMissionData.Progress;
			parameters["goal_value"] = autoMissionData.Goal;
			if (autoMissions[0] is CollectSymbolsMission)
			{
				CollectSymbolsMission collectSymbolsMission = autoMissions[0] as CollectSymbolsMission;
				parameters["symbol"] = collectSymbolsMission.Symbol;
				parameters["is_payline_only"] = collectSymbolsMission.OnlyOnWin;
			}
		}
		StatsManager.Instance.LogEvent(
			"missionAutoSelect",
			parameters);
	}


	/// <summary>
	/// Wraps AudioListener.volume in a property so HOTween can tween it by name.
	/// </summary>
	public float GameVolume
	{
		get { return (AudioListener.volume); }
		set { AudioListener.volume = value; }
	}

	/// <summary>
	/// Fades every overlay to black and, unless the user muted everything, tweens the volume to 0.
	/// After the fade plus 0.1 s it queues a restore to the starting volume, so later audio plays
	/// at the old level.
	/// </summary>
	public IEnumerator BeginFadeOut(float fadeOutTime = FadeOutTime)
	{
		if (FadeOutOverlays != null && FadeOutOverlays.Count > 0)
		{
			foreach (var overlaySpriteOb in FadeOutOverlays)
			{
				overlaySpriteOb.gameObject.SetActive(true);
				HOTween.To(overlaySpriteOb, fadeOutTime, new TweenParms().Prop("color", Color.black).Ease(EaseType.Linear));
			}
		}

		var audioEnabled = UserManager.Instance.User.MuteAll == false;

		// Captured before the tween starts, so the restore uses the pre-fade level.
		var startVolume = AudioListener.volume;
		if (audioEnabled)
		{
			HOTween.To(this, fadeOutTime, new TweenParms().Prop("GameVolume", 0).Ease(EaseType.Linear));
		}

		yield return new WaitForSeconds(fadeOutTime + 0.1f);
		if(audioEnabled)
		{
			UnityRunner.Instance.QueueAction(delegate {
				AudioListener.volume = startVolume;
			});
		}
	}

	/// <summary>
	/// Starts the fade, waits the same FadeOutTime, starts the mission, and sets the load target's
	/// machine name and its load type from the bundle with the same name. It then loads the slot
	/// level.
	/// </summary>
	protected IEnumerator LoadMissionMachine(Mission mission)
	{
		UnityRunner.Instance.StartCoroutine(BeginFadeOut(FadeOutTime));
		yield return new WaitForSeconds(FadeOutTime);
		MissionManager.Instance.StartMission(mission);

		LoadTarget _loadTarget = FindObjectOfType<LoadTarget>();
		(_loadTarget).MachineName = mission.Machine;
		var bundle = ConfigManager.Instance.Bundles.Find(b => (b.Name == mission.Machine));
		(_loadTarget).LoadType = bundle.LoadType;
		(_loadTarget).IsHighRoller = false;
		
		Util.LoadSlotLevel(mission.Machine);
	}
	
	private void BonusMachineButton_OnClick()
	{
		// Picks the first bundle whose name contains "Hourly"; nothing happens if none exists.
		BundleDescription bundle = ConfigManager.Instance.Bundles.Find(p => p.Name.Contains("Hourly"));
		if (bundle != null)
		{
			MissionManager.Instance.PauseActiveMission();
			float playbackTime = SlotsAudioManager.Instance.Play(LaunchButtonSound, 1.0f
			                                                     , 0.0f, -1.0f, null);
			// The fade and the transition delay match the launch sound's length, falling back to
			// FadeOutTime when Play returns 0.
			if (playbackTime == 0.0f)
			{
				playbackTime = FadeOutTime;
			}
			UnityRunner.Instance.StartCoroutine(BeginFadeOut(playbackTime));
			// The sequence waits out the playback time, then transitions to the bonus machine.
			Sequence animSequence = new Sequence();
			animSequence.AppendInterval(playbackTime);
			animSequence.AppendCallback(() =>
			                            TransitionToSlot(bundle, new LobbyCard
			    {
				IsFeaturedMachine = false
			}));
			animSequence.Play ();
		}
	}
	
	protected override IEnumerator UpdateDailyBonusTimer()
	{
		// Refreshes the button every frame until the daily bonus can be collected, then hides the
		// countdown texts.
		while (CanCollectDailyBonus() == false)
		{
			UpdateDailyBonusButtonState ();
			if (StageCompletionFlowActive)
			{
				RateAppPostBonusUI.gameObject.SetActive(false);
			}
			yield return new WaitForEndOfFrame();
		}
		UpdateDailyBonusButtonState();

		if (DailyBonusText != null)
		{
			DailyBonusText.gameObject.SetActive (false);
		}
		
		if (NextBonusText != null)
		{
			NextBonusText.gameObject.SetActive (false);
		}
	}
	
	private void FreePlayButton_OnClick()
	{
		// Pauses the active mission before opening the free play dialog; picking a mission there
		// triggers the fade.
		MissionManager.Instance.PauseActiveMission();
		MissionFreePlayDialog dialog = UI.DialogManager.CreateAndQueueDialog<MissionFreePlayDialog>("MissionFreePlayDialog");
		dialog.Init ();
		dialog.OnMissionSelect += () =>
		{
			UnityRunner.Instance.StartCoroutine(BeginFadeOut(LobbyMissionLogic.FadeOutTime));
		};
	}

	public override void Update ()
	{
		base.Update ();
		ToggleVisibleElements ();
	}
	
	public void UpdateEnergyText(double energy)
	{
		if (SecondaryResource != null)
		{
			SecondaryResource.text = Util.CreditFormat(energy, false, false, Util.DecimalFormat.NoDecimals);
			SecondaryResource.Commit();
		}
	}

	public void UpdateSecondaryResource()
	{
		if (SecondaryResource != null)
		{
			ResourceConfig resConfig = PlatformConstants.GetConfig<ResourceConfig>();
			if (resConfig != null)
			{
				double resourceAmount = UserManager.Instance.User.GetResource(resConfig.ResourceName).Count;

				// Only an increase animates, rolling the Energy property up over 0.5 s from the
				// value parsed out of the current text. Equal or lower amounts are written
				// straight in with ToString, without credit formatting.
				if (resourceAmount > Util.ParseCreditFormat(SecondaryResource.text))
				{
					Sequence energyRoll = new Sequence ();
					energyRoll.Append (
						HOTween.To (this,
					            0.5f,
					            new TweenParms ().Prop ("Energy",
					                                   new PlugDouble (resourceAmount)
					                                   ).
						Ease (EaseType.Linear)));
					energyRoll.Play ();
				}
				else
				{
					SecondaryResource.text = resourceAmount.ToString ();
				}
			}
		}
	}
	
	/// <summary>
	/// Runs every frame from Update, hiding cards outside the scrolled window padded by range on
	/// each side.
	/// </summary>
	private void ToggleVisibleElements ()
	{
		// stop rendering progress indicators since you have progressed past them
		float scrollX = -PageContainer.transform.localPosition.x;
		int visibleLength = 56;
		int range = 5;
		m_repeatingContainer.ToggleVisibleElements (scrollX, visibleLength);
		foreach (KeyValuePair<int, StageCard> kvp in StageCards)
		{
			StageCard stageCard = kvp.Value;
			float cardX = stageCard.Stage.PathData.First (path => path.IsCard).Coords.x;
			// For example, with scrollX 100, visibleLength 56 and range 5, a card at x 90 is
			// hidden (100 > 95). A card at 161 stays shown (161 is not below 161), and one at 162
			// is hidden.
			if (scrollX > cardX + range || scrollX + visibleLength + range < cardX)
			{
				if (stageCard.gameObject.activeSelf)
				{
					stageCard.gameObject.SetActive (false);
				}
			}
			else if (!stageCard.gameObject.activeSelf)
			{
				stageCard.gameObject.SetActive (true);
			}
		}
	}

}
