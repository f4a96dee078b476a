/*
 * Drives the side tournament panel: it slides the panel open or closed, switches between ladder,
 * results, connecting and cannot-connect screens, and keeps a countdown and ladder in sync with
 * the user's tournament data. StartTournament(string) resolves the tournament name and either
 * shows a pre-start countdown, binds a running tournament, or asks TournamentManager for one while
 * the connecting screen shows. Once StartTournament(Tournament) sets ready, Update calls
 * UpdateTimerBar every frame. That refreshes the timer, prize pool and ladder cards until time
 * runs out, then grants the reward or requests a new tournament and clears ready again. While
 * ready is false and a name is known, Update counts down to the next start and binds the
 * tournament when it begins.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

using Holoville.HOTween;

using Engine;

public class TournamentWindow : MonoBehaviour
{
	/// <summary>
	/// Screen names passed to ToggleScreen; any other string hides all four screens.
	/// </summary>
	public const string SCREEN_LADDER = "ladder";
	public const string SCREEN_RESULTS = "results";
	public const string SCREEN_CONNECTING = "connecting";
	public const string SCREEN_CANNOT_CONNECT = "cannot connect";
	
	// LADDER SCREEN
	public GameObject LadderScreen;
	/// <summary>
	/// One prefab feeds all seven cards built in Start: three ladder cards and four result cards.
	/// </summary>
	public GameObject TournamentPlayerCardPrefab;
	public GameObject PlayerContainerLocation1;
	public GameObject PlayerContainerLocation2;
	public GameObject PlayerContainerLocation3;
	/// <summary>
	/// Ladder cards. They stay null when no prefab is assigned, and UpdatePlaceDisplay then returns
	/// without drawing.
	/// </summary>
	private TournamentPlayerCard PlayerContainer1;
	private TournamentPlayerCard PlayerContainer2;
	private TournamentPlayerCard PlayerContainer3;

	/// <summary>
	/// Countdown text, the elapsed-time bar whose width UpdateTimer sets, and the bar whose sprite
	/// shows the green, yellow or red phase.
	/// </summary>
	public tk2dTextMesh TimerValue;
	public tk2dSlicedSprite TimerBlackBar;
	public tk2dSlicedSprite ProgressBar;

	public tk2dTextMesh PrizePoolValue;

	public tk2dUIItem CloseButton;
	public GameObject Version1;

	// RESULT SCREEN
	public GameObject ResultScreen;
	public tk2dTextMesh ResultText;
	public tk2dTextMesh RankValue;
	public GameObject PrizeLabel;
	public tk2dTextMesh PrizeValue;
	public tk2dTextMesh NextValue;
	public GameObject Version2;
	public tk2dTextMesh Version2Status;
	public tk2dTextMesh Version2NextLabel;
	public tk2dTextMesh Version2NextValue;
	public GameObject ResultPlayerContainerLocation1;
	public GameObject ResultPlayerContainerLocation2;
	public GameObject ResultPlayerContainerLocation3;
	public GameObject ResultPlayerContainerLocation4;
	/// <summary>
	/// Result cards used by the second results layout in SetResults; slot 4 always holds the fourth
	/// place or the local player.
	/// </summary>
	private TournamentPlayerCard ResultPlayerContainer1;
	private TournamentPlayerCard ResultPlayerContainer2;
	private TournamentPlayerCard ResultPlayerContainer3;
	private TournamentPlayerCard ResultPlayerContainer4;

	// CONNECTING SCREEN
	public GameObject ConnectingScreen;
	public tk2dSprite LoadingIcon;
	public tk2dUIItem CloseButton2;
	
	// CANNOT CONNECT SCREEN
	public GameObject CannotConnectScreen;
	public tk2dUIItem TryAgainButton;

	public TournamentMoreInfoWindow WindowScreen;
	public tk2dUIItem WindowScreenBG;
	public GameObject VerticalBar;
	public TournamentPlayerPick PlayerPick;

	public tk2dUIItem OpenTab;
	public GameObject OpenTabOpenIcon;
	public GameObject OpenTabCloseIcon;
	
	public tk2dSprite BGPane;
	public tk2dTextMesh TitleText;

	public TournamentDetailsCard DetailsCard;

	/// <summary>
	/// Indexes 0 to 4 match ranks 0 to 4 directly; indexes 5, 6 and 7 cover wider rank bands in
	/// SetResults.
	/// </summary>
	public static string[] ResultStrings = { "Incredible!", "Superb!", "Great!", "Amazing!", "Excellent!", "Very Good!", "Good!", "Wow!" };
	
	/// <summary>
	/// Local positions of the whole panel when slid open and closed; OpenWindow and CloseWindow
	/// tween between them.
	/// </summary>
	private Vector3 OpenPosition = new Vector3(347.70f, 0f, 0f);
	private Vector3 ClosePosition = new Vector3(237.40f, 0f, 0f);

	private Vector3 WindowScreenOpenPosition = new Vector3(-222.00f, -129.00f, -30f);
	private Vector3 WindowScreenClosePosition = new Vector3(-811.20f, -129.00f, -30f);

	private Vector3 DetailsScreenOpenPosition = new Vector3(-270.00f, 57.00f, -30f);
	private Vector3 DetailsScreenClosePosition = new Vector3(-479.00f, 57.00f, -30f);
	
	private Vector3 VBarOpenPosition = new Vector3(-45.90784f, -14.09543f, 0f);
	private Vector3 VBarClosePosition = new Vector3(-300f, -14.09543f, 0f);
	
	/// <summary>
	/// Starts at -1 so the first 0.3 s step in Update turns the icon to step 0.
	/// </summary>
	private int LoadingIconTurnCount = -1;

	/// <summary>
	/// Last place shown by UpdatePlaceDisplay, with -1 meaning nothing has been shown yet; it
	/// decides which way the card delays run.
	/// </summary>
	private int OldRank = -1;
	
	/// <summary>
	/// Total length of the tournament in whole seconds; UpdateTimer divides by it for the bar and
	/// the quarter-time colour switch.
	/// </summary>
	private double TournamentTime;
	private DateTime TournamentStartTime;
	private DateTime TournamentEndTime;
	
	/// <summary>
	/// True while the panel is slid open; Start seeds it from the user's hide flag before toggling.
	/// </summary>
	private bool Open;
	private string machineName;
	/// <summary>
	/// Place seen on the previous UpdateTimerBar pass, used to decide whether a local step update
	/// is still needed.
	/// </summary>
	private int lastPlaceInTournament;
	/// <summary>
	/// Set once a running tournament is bound; while true Update drives UpdateTimerBar, otherwise
	/// it runs the pre-start countdown.
	/// </summary>
	private bool ready;
	private DateTime completedTime;
	private TournamentPlayer localPlayer;
	
	private float LoadingIconTurnDeltaTime = 0f;
	/// <summary>
	/// Guards the single forced refresh in the last second so it runs once per tournament.
	/// </summary>
	private bool HasDoneLastSecondUpdate;
	private DateTime LastPoolUpdateTime;
	private DateTime LastLadderUpdateTime;
	private Tweener PrizeTween;
	
	/// <summary>
	/// Minimum score an opponent needs to count toward the visible ladder size in
	/// UpdatePlaceDisplay; reset to 0 on each start.
	/// </summary>
	private double opponentMinScore;
	
	private DateTime LastUpdate;

	private double prizeRewardValue;

	/// <summary>
	/// Wires the buttons, builds the cards, and applies the saved open or closed state.
	/// </summary>
	private void Start()
	{
		// Listen for clicks
		OpenTab.OnClick += ToggleWindow;
		CloseButton.OnClick += ToggleWindowScreen;
		TryAgainButton.OnClick += new System.Action(RetryTournamentRequest);

		// Every card location is filled only when the prefab exists, so the card fields are either
		// all set or all null.
		if(TournamentPlayerCardPrefab != null)
		{
			// Instantiate tournament cards
			GameObject card1 = Util.InstantiateOnParent(TournamentPlayerCardPrefab, PlayerContainerLocation1.transform);
			card1.transform.localPosition = new Vector3(0f, 0f, 0f);
			PlayerContainer1 = card1.GetComponent<TournamentPlayerCard>();
			
			GameObject card2 = Util.InstantiateOnParent(TournamentPlayerCardPrefab, PlayerContainerLocation2.transform);
			card2.transform.localPosition = new Vector3(0f, 0f, 0f);
			PlayerContainer2 = card2.GetComponent<TournamentPlayerCard>();
			
			GameObject card3 = Util.InstantiateOnParent(TournamentPlayerCardPrefab, PlayerContainerLocation3.transform);
			card3.transform.localPosition = new Vector3(0f, 0f, 0f);
			PlayerContainer3 = card3.GetComponent<TournamentPlayerCard>();
			
			// Instantiate result cards
			GameObject resultCard1 = Util.InstantiateOnParent(TournamentPlayerCardPrefab, ResultPlayerContainerLocation1.transform);
			resultCard1.transform.localPosition = new Vector3(0f, 0f, 0f);
			ResultPlayerContainer1 = resultCard1.GetComponent<TournamentPlayerCard>();
			
			GameObject resultCard2 = Util.InstantiateOnParent(TournamentPlayerCardPrefab, ResultPlayerContainerLocation2.transform);
			resultCard2.transform.localPosition = new Vector3(0f, 0f, 0f);
			ResultPlayerContainer2 = resultCard2.GetComponent<TournamentPlayerCard>();
			
			GameObject resultCard3 = Util.InstantiateOnParent(TournamentPlayerCardPrefab, ResultPlayerContainerLocation3.transform);
			resultCard3.transform.localPosition = new Vector3(0f, 0f, 0f);
			ResultPlayerContainer3 = resultCard3.GetComponent<TournamentPlayerCard>();
			
			GameObject resultCard4 = Util.InstantiateOnParent(TournamentPlayerCardPrefab, ResultPlayerContainerLocation4.transform);
			resultCard4.transform.localPosition = new Vector3(0f, 0f, 0f);
			ResultPlayerContainer4 = resultCard4.GetComponent<TournamentPlayerCard>();
		}

		User user = UserManager.Instance.User;
		
		// Start hidden?
		Open = user.HasFlag("HideTournamentLeaderboard");
		// Open was just set to the hide flag, so the toggle inverts it: a set flag leads to
		// CloseWindow, otherwise OpenWindow runs.
		ToggleWindow();
	}
	
	/// <summary>
	/// Runs every frame: the timer pass once ready, otherwise the countdown to the next tournament,
	/// and the loading spinner whenever the connecting screen is up.
	/// </summary>
	private void Update()
	{
		if(ready)
		{
			UpdateTimerBar();
		}
		else if(!string.IsNullOrEmpty(machineName))
		{
			User user = UserManager.Instance.User;
			if(GameConfig.Instance.HasTournamentConfigForMachine(machineName) && user.HasTournamentForMachine(machineName))
			{
				// Whole seconds until the stored tournament begins. Once it reaches 0 or less, the
				// else branch binds it.
				int countdown = (int) (user.GetTournamentForMachine(machineName).StartTime - DateTime.UtcNow).TotalSeconds;
				if(countdown > 0)
				{
					NextValue.text = countdown.ToString();
					
					if(Version2Status != null && Version2NextLabel != null && Version2NextValue != null)
					{
						// With more than 10 seconds left, only the status label shows; in the last
						// 10 seconds it swaps to the "next" label and counter.
						if(countdown > 10)
						{
							Version2Status.gameObject.SetActive(true);
							Version2NextLabel.gameObject.SetActive(false);
							Version2NextValue.gameObject.SetActive(false);
						}
						else
						{
							Version2Status.gameObject.SetActive(false);
							Version2NextLabel.gameObject.SetActive(true);
							Version2NextValue.gameObject.SetActive(true);
							Version2NextValue.text = countdown.ToString();
						}
					}
				}
				else
				{
					// This turns ready on, so the countdown branch stops running on later frames.
					StartTournament(UserManager.Instance.User.GetTournamentForMachine(machineName));
				}
			}
		}

		if(ConnectingScreen.activeSelf)
		{
			LoadingIconTurnDeltaTime += Time.deltaTime;
			
			// Steps the spinner every 0.3 s by -30 degrees; the count wraps at 12, so one full
			// turn takes 3.6 s.
			if(LoadingIconTurnDeltaTime >= 0.3)
			{
				LoadingIconTurnDeltaTime = 0f;
				
				LoadingIconTurnCount++;
				
				if(LoadingIconTurnCount >= 12)
				{
					LoadingIconTurnCount = 0;
				}
				
				LoadingIcon.transform.localRotation = Quaternion.Euler(0f, 0f, -30 * LoadingIconTurnCount);
			}
		}
	}
	
	/// <summary>
	/// Hides all four screens first so that exactly one, or none for an unknown name, is active
	/// afterwards.
	/// </summary>
	public void ToggleScreen(String screen)
	{
		LadderScreen.SetActive(false);
		ResultScreen.SetActive(false);
		ConnectingScreen.SetActive(false);
		CannotConnectScreen.SetActive(false);

		switch(screen)
		{
			case SCREEN_LADDER:
			{
				LadderScreen.SetActive(true);
				
				break;
			}
			
			case SCREEN_RESULTS:
			{
				ResultScreen.SetActive(true);
				
				break;
			}
			
			case SCREEN_CONNECTING:
			{
				ConnectingScreen.SetActive(true);
				
				break;
			}
			
			case SCREEN_CANNOT_CONNECT:
			{
				CannotConnectScreen.SetActive(true);
			
				break;
			}
		}
	}
	
	/// <summary>
	/// Flips the panel between open and closed based on Open.
	/// </summary>
	public void ToggleWindow()
	{
		if(Open)
		{
			CloseWindow();
		}
		else 
		{
			OpenWindow();
		}
	}
	
	/// <summary>
	/// Slides the panel open, hides the vertical bar, clears the persisted hide flag, and shifts
	/// the slot machine to its tournament layout.
	/// </summary>
	public void OpenWindow(bool animate = true)
	{
		Open = true;
		
		if(animate)
		{
			// When animating, the panel takes 0.5 s while the vertical bar leaves faster, in 0.2
			// s. Without animation, both positions are set at once.
			HOTween.To(transform, 0.5f, 
					new TweenParms().Prop("localPosition", OpenPosition) );
			
			OpenTabOpenIcon.SetActive(false);
			OpenTabCloseIcon.SetActive(true);

			// Close vertical bar
			HOTween.To(VerticalBar.transform, 0.2f, 
					new TweenParms().Prop("localPosition", VBarClosePosition) );
		}
		else
		{
			OpenTabOpenIcon.SetActive(false);
			OpenTabCloseIcon.SetActive(true);

			transform.localPosition = OpenPosition;
			VerticalBar.transform.localPosition = VBarClosePosition;
		}

		// Save for future
		User user = UserManager.Instance.User;
		user.UnsetFlag("HideTournamentLeaderboard");
		
		GameLogic logic = (GameLogic) FindObjectOfType(typeof(GameLogic));
		if(logic != null)
		{
			logic.ShiftSlotMachine("tournament", animate);
		}
	}
	
	/// <summary>
	/// Mirror of OpenWindow: slides the panel closed, saves the hide flag, and shifts the slot
	/// machine back to its default layout.
	/// </summary>
	public void CloseWindow(bool animate = true)
	{
		Open = false;

		if(animate)
		{
			// The tab icons and the vertical bar only change after the 0.5 s close tween
			// completes, so the bar slides back in once the panel is out of the way.
			HOTween.To(transform, 0.5f, new TweenParms()
				.Prop("localPosition", ClosePosition)
				.OnComplete(() => {
					
					OpenTabOpenIcon.SetActive(true);
					OpenTabCloseIcon.SetActive(false);
					
					// Reopen vertical bar
					HOTween.To(VerticalBar.transform, 0.5f, 
						new TweenParms().Prop("localPosition", VBarOpenPosition) );
		
				}) );
		}
		else
		{
			OpenTabOpenIcon.SetActive(true);
			OpenTabCloseIcon.SetActive(false);
			
			transform.localPosition = ClosePosition;
			VerticalBar.transform.localPosition = VBarOpenPosition;
		}
		
		// Save for future
		User user = UserManager.Instance.User;
		user.SetFlag("HideTournamentLeaderboard");
		
		GameLogic logic = (GameLogic) FindObjectOfType(typeof(GameLogic));
		if(logic != null)
		{
			logic.ShiftSlotMachine("default", animate);
		}
	}
	
	/// <summary>
	/// Opens or closes the info window as a modal dialog. The modal background's click handler is
	/// added on open and removed on close, so a click outside closes it.
	/// </summary>
	public void ToggleWindowScreen()
	{
		UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
		
		// Open up
		if(!WindowScreen.Open)
		{
			uiLogic.Modal = ModalMode.Dialog;
			
			HOTween.To(WindowScreen.transform, 0.2f, 
					new TweenParms().Prop("localPosition", WindowScreenOpenPosition) );
			
			WindowScreen.Open = true;
			
			// Subscribing only on open and unsubscribing only on close keeps a single handler
			// attached, so one background click toggles once.
			uiLogic.ModalBG.GetComponent<tk2dUIItem>().OnClick += ToggleWindowScreen;
			
		}
		// Close
		else
		{
			uiLogic.Modal = ModalMode.Off;
			
			HOTween.To(WindowScreen.transform, 0.2f, 
					new TweenParms().Prop("localPosition", WindowScreenClosePosition));

			WindowScreen.Open = false;
			
			uiLogic.ModalBG.GetComponent<tk2dUIItem>().OnClick -= ToggleWindowScreen;
		}
	}
	
	/// <summary>
	/// Fills the details card for a player and slides it in as a modal. A background click then
	/// runs CloseDetailsScreen, which removes that handler again.
	/// </summary>
	public void OpenDetailsScreen(TournamentPlayer player, int rank, int points)
	{
		UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
		DetailsCard.SetInfo(player, rank, points);
		
		uiLogic.Modal = ModalMode.Dialog;
		
		HOTween.To(DetailsCard.transform, 0.2f, 
				new TweenParms().Prop("localPosition", DetailsScreenOpenPosition) );
		
		// The details card shares WindowScreen's Open flag with ToggleWindowScreen.
		WindowScreen.Open = true;
		
		uiLogic.ModalBG.GetComponent<tk2dUIItem>().OnClick += CloseDetailsScreen;
	}
	
	public void CloseDetailsScreen()
	{
		UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
		uiLogic.Modal = ModalMode.Off;
		
		HOTween.To(DetailsCard.transform, 0.2f, 
				new TweenParms().Prop("localPosition", DetailsScreenClosePosition));

		WindowScreen.Open = false;
		
		uiLogic.ModalBG.GetComponent<tk2dUIItem>().OnClick -= CloseDetailsScreen;
	}
	
	/// <summary>
	/// Entry point for binding the panel to a tournament. The name compared and stored is the one
	/// from TournamentManager.GenerateTournamentName(), and a call that yields the current name
	/// changes nothing.
	/// </summary>
	public void StartTournament(string machine)
	{
		machine=TournamentManager.GenerateTournamentName();
		
		if(machine == machineName)
		{
			return;
		}
		SetTournamentTheme(machine);
		ready = false;
		machineName = machine;
		// Profile pictures from the previous tournament are dropped before new players load.
		PlayerImage.ProfilePictures.Clear();
		User user = UserManager.Instance.User;
		
		// Without a config for this name the method returns before changing screens, leaving ready
		// false and the name stored.
		if(!GameConfig.Instance.HasTournamentConfigForMachine(machineName))
		{
			return;
		}
		
		// Only a ready manager gets a request. Otherwise the method falls through to the
		// connecting screen with no request made.
		if(PersistedLogicManager.Instance != null && PersistedLogicManager.Instance.TournamentManager != null && PersistedLogicManager.Instance.TournamentManager.Ready)
		{
			localPlayer = new TournamentPlayer()
			{
				FacebookId = user.TournamentCollection.UserPlayer.FacebookId,
				Name = "You"
			};
			
			if(user.HasTournamentForMachine(machineName))
			{
				// A tournament that exists but hasn't begun shows the results screen with the
				// seconds until start; Update keeps that counter current.
				if(!user.HasTournamantStarted(machineName))
				{
					int seconds = (int) (user.GetTournamentForMachine(machineName).StartTime - DateTime.UtcNow).TotalSeconds;		

					SetResults(-1, 0, seconds);
					ToggleScreen(SCREEN_RESULTS);

					return;	
				}
				
				// A running, unexpired tournament is bound straight away without a network
				// request.
				if(!user.HasTournamantExpired(machineName))
				{
					StartTournament(user.GetTournamentForMachine(machineName));
					UpdatePlaceDisplay();
					return;
				}
			}
			
			// Skips the request while one for this name is still initialising. On success the
			// manager calls StartTournament(Tournament); on failure the cannot-connect screen
			// shows.
			if(!PersistedLogicManager.Instance.TournamentManager.IsTournamentInializing(machineName))
			{
				PersistedLogicManager.Instance.TournamentManager.RequestTournament(machineName, 0, StartTournament, ShowCannotConnectScreen);
			}
		}
		
		ToggleScreen(SCREEN_CONNECTING);
		UpdatePlaceDisplay();
	}
	
	/// <summary>
	/// Sets the panel colour and title for the three known tournament names; any other name leaves
	/// both unchanged. The BigHit_Tournaments experiment value 1 swaps in the larger bet-range
	/// titles.
	/// </summary>
	public void SetTournamentTheme(string machineName)
	{
		// Local object colors
		if(machineName == "Global500")
		{
			BGPane.color = Color.red;
			
			string screenType500="Up to 500 Bet";
			
			if(UserManager.Instance.GetExperiment("BigHit_Tournaments") == 1)
			{
				screenType500="Up to 50,000 Bet";
			}
			
			TitleText.text = screenType500;
		}

		else if(machineName == "Global5000")
		{
			BGPane.color = Color.green;
			
			string screenType5000="1,000 - 5,000 Bet";
			
			if(UserManager.Instance.GetExperiment("BigHit_Tournaments") == 1)
			{
				screenType5000="100,000 - 500,000 Bet";
			}
			
			TitleText.text = screenType5000;
		}
		else if(machineName == "Global100000")
		{
			Color blue = new Color(0f, 0.39f, 1f, 1f);
			BGPane.color = blue;
			
			string screenType100000="Over 5,000 Bet";
			
			if(UserManager.Instance.GetExperiment("BigHit_Tournaments") == 1)
			{
				screenType100000="Over 500,000 Bet";
			}
			
			TitleText.text = screenType100000;
		}

		TitleText.Commit();
	}
	
	public void ShowCannotConnectScreen()
	{
		ToggleScreen(SCREEN_CANNOT_CONNECT);
	}
	
	/// <summary>
	/// Reissues the tournament request for the stored name and returns to the connecting screen;
	/// the request callbacks decide what shows next.
	/// </summary>
	private void RetryTournamentRequest()
    {
		if(PersistedLogicManager.Instance != null && PersistedLogicManager.Instance.TournamentManager != null)
		{
			PersistedLogicManager.Instance.TournamentManager.RequestTournament(machineName, 0, StartTournament, ShowCannotConnectScreen);
		}
		
		ToggleScreen(SCREEN_CONNECTING);
	}
	
	/// <summary>
	/// Binds a running tournament: records its timing, steps the user's tournament state, fills the
	/// prize pool and ladder without animation, clears the results, then shows the ladder and sets
	/// ready.
	/// </summary>
	protected void StartTournament(Tournament tournament)
	{
		User user = UserManager.Instance.User;
		
		int defaultLevel = tournament.UserLevelAtTournamentStart;
		opponentMinScore = 0;
		
		PrizePoolValue.text = string.Format("{0:#,###0}", tournament.CurrentRewardPool);
		
		// Stored as whole seconds, so a duration of 300.7 s becomes 300 and the bar math divides
		// by 300.
		TournamentTime = (int) tournament.Duration.TotalSeconds;
		TournamentStartTime = tournament.StartTime;
		TournamentEndTime = TournamentStartTime + tournament.Duration;
		
		user.StepTournament(machineName);
		lastPlaceInTournament = user.GetPlaceInTournament(machineName);

		// The setter reformats and rescales the prize text, replacing the text set a few lines
		// above.
		PrizeRewardValue = tournament.CurrentRewardPool;
		
		// Passing false uses SetInfo rather than UpdateInfo, so the cards snap into place on first
		// display.
		UpdatePlaceDisplay(user, tournament, false);
		UpdateTimer((int)TournamentTime, tournament.Duration);
		
		SetResults(-1, 0, 0);
		
		ToggleScreen(SCREEN_LADDER);
		ready = true;
		HasDoneLastSecondUpdate = false;
	}

	/// <summary>
	/// Fills the results screen for a zero-based rank, a prize and a "next" counter; a rank of -1
	/// only updates the counter or layout. The TournamentResultUI experiment value 0 picks the
	/// first layout, and any other value picks the four-card layout.
	/// </summary>
	public void SetResults(int rank, int prize, int next)
    {
		if(UserManager.Instance.GetExperiment("TournamentResultUI") == 0)
		{
			if(Version1 != null && Version2 != null)
			{
				Version1.SetActive(true);
				Version2.SetActive(false);
			}
			
			if(rank > -1)
			{
				string rankText = string.Empty;
				
				// Ranks 0 to 4 index ResultStrings directly, so rank 2 shows "Great!"; higher
				// ranks map to index 5, 6 or 7 by band, all within the array's length check.
				if(ResultStrings != null && ResultStrings.Length > rank)
				{
					if(rank < 5)
					{
						rankText = ResultStrings[rank];
					}
					else if(rank < 10)
					{
						rankText = ResultStrings[5];
					}
					else if(rank < 20)
					{
						rankText = ResultStrings[6];
					}					
					else if(rank < 50)
					{
						rankText = ResultStrings[7];
					}
				}
				
				ResultText.text = rankText;
				// Rank is zero-based, so rank 0 is shown as the ordinal of 1.
				RankValue.text = Extensions.Ordinal(rank+1);
					
				if(prize > 0)
				{
					PrizeValue.gameObject.SetActive(true);
					PrizeLabel.SetActive(true);
					
					PrizeValue.text = string.Format("{0:#,###0}", prize);
				}
				else
				{
					PrizeValue.gameObject.SetActive(false);
					PrizeLabel.SetActive(false);
				}
			}
			
			NextValue.text = next.ToString();
		}
		else
		{
			// The result cards are null when no prefab was assigned in Start, so nothing can be
			// drawn.
			if(ResultPlayerContainer1 == null)
			{
				return;
			}
			if(Version1 != null && Version2 != null)
			{
				Version1.SetActive(false);
				Version2.SetActive(true);
			}
			
			if(rank > -1)
			{
				Version2Status.gameObject.SetActive(true);
				Version2NextLabel.gameObject.SetActive(false);
				Version2NextValue.gameObject.SetActive(false);
				
				User user = UserManager.Instance.User;
				Tournament tournament = user.GetTournamentForMachine(machineName);
				
				if(tournament != null && tournament.Opponents != null)
				{
					VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
					if (vipConfig == null)
					{
						throw new InvalidOperationException("VIPConfig not defined to show TournamentWindow");
					}
					
					List<TournamentPlayerCard> players = new List<TournamentPlayerCard>();
					players.Add(ResultPlayerContainer1);
					players.Add(ResultPlayerContainer2);
					players.Add(ResultPlayerContainer3);
					players.Add(ResultPlayerContainer4);
					
					// Fills the first three cards with places 0 to 2. The local player takes the
					// slot equal to rank, and opponents after that slot shift back by one. For
					// rank 1: card 0 shows opponent 0, card 1 shows the local player, and card 2
					// shows opponent 1.
					for(int i = 0; i < players.Count - 1; i++)
					{
						double reward = user.CalculateTournamentRewardForPlace(machineName, i);
						
						if(i == rank)
						{
							players[i].SetInfoResult(localPlayer, rank, VIPUserEx.CalculateVIPTier(user), (long)tournament.UserCurrentScore, true, reward);
						}
						else
						{
							int opponentIndex = i > rank ? i - 1 : i;
							int tier = Util.CalculateVIPTierByPoints(tournament.Opponents[opponentIndex].VIPPoints);
							players[i].SetInfoResult(tournament.Opponents[opponentIndex].Player, i, tier, (long)tournament.Opponents[opponentIndex].CurrentScore, false, reward);
						}
					}
					
					// The fourth card shows the local player at their own rank when they finished
					// outside the top three. Otherwise it shows opponent 2 as place 3, since one
					// opponent above it was displaced by the local player.
					if(rank >= 3)
					{
						double localReward = user.CalculateTournamentRewardForPlace(machineName, rank);
						ResultPlayerContainer4.SetInfoResult(localPlayer, rank, VIPUserEx.CalculateVIPTier(user), (long)tournament.UserCurrentScore, true, localReward);
					}
					else
					{
						int playerIndex = players.Count - 1;
						double playerReward = user.CalculateTournamentRewardForPlace(machineName, playerIndex);
						int tier = Util.CalculateVIPTierByPoints(tournament.Opponents[playerIndex - 1].VIPPoints);
						ResultPlayerContainer4.SetInfoResult(tournament.Opponents[playerIndex - 1].Player, playerIndex, tier, (long)tournament.Opponents[playerIndex - 1].CurrentScore, false, playerReward);
					}
				}
			}
		}
    }
	
	/// <summary>
	/// Setting the prize pool also reformats its text: values above 999,999 use a scale of 35
	/// instead of 45 so the longer number still fits.
	/// </summary>
	public double PrizeRewardValue
	{
		get
		{
			return prizeRewardValue;
		}
		set
		{
			prizeRewardValue = value;
			
			if(prizeRewardValue > 999999)
			{
				PrizePoolValue.scale = new Vector3(35f, 35f, 35f);
			}
			else
			{
				PrizePoolValue.scale = new Vector3(45f, 45f, 45f);
			}
			
			PrizePoolValue.text = Util.CreditFormat(prizeRewardValue, false, false, Util.DecimalFormat.NoDecimals);
			PrizePoolValue.Commit();
		}
	}
	
	/// <summary>
	/// Per-frame timer pass while ready. It redraws the timer, and at the end either grants the
	/// result or requests a new tournament. Before the end it periodically refreshes the pool and
	/// ladder.
	/// </summary>
	public void UpdateTimerBar()
	{
		DateTime now = DateTime.UtcNow;
		TimeSpan tournamentTimeLeft = TournamentEndTime-now;
		double totalSeconds = tournamentTimeLeft.TotalSeconds;
		bool done = UpdateTimer(totalSeconds, tournamentTimeLeft);
		
		if(UserManager.Instance == null || UserManager.Instance.User == null)
		{
			return;
		}
		
		Tournament tournament = UserManager.Instance.User.GetTournamentForMachine(machineName);
		
		if(tournament == null || PersistedLogicManager.Instance == null || PersistedLogicManager.Instance.TournamentManager == null)
		{
			return;
		}
		
		// Time is up. The panel drops out of ready afterwards so this branch runs once, and Update
		// goes back to its countdown path.
		if(done)
		{
			PrizeRewardValue = tournament.CurrentRewardPool;

			// A player who won at least one spin gets the reward granted. The top three places
			// also get a results dialog queued. The results screen shows a 30 second counter,
			// matching the 30 passed to CompleteTournament.
			if(tournament.HasWonOneSpin)
			{
				int place = UserManager.Instance.User.GetPlaceInTournament(machineName);
				double reward = UserManager.Instance.User.GrantTournamentReward(machineName);

				if(place < 3)
				{
					UILogic uiLogic = (UILogic)FindObjectOfType(typeof(UILogic));
					if(uiLogic == null) { return; }
					TournamentResultsDialog dialog = uiLogic.DialogManager.CreateDialog<TournamentResultsDialog>("TournamentResults", "DialogPrefabs/");
					if(dialog == null) { return; }
					dialog.Init(place, reward);
					uiLogic.DialogManager.Queue(dialog);
				}
				
				ToggleScreen(SCREEN_RESULTS);
				SetResults(place, (int)reward, 30);
				
				PersistedLogicManager.Instance.TournamentManager.CompleteTournament(machineName, 30);
			}
			else
			{
				// request new tournament
				PersistedLogicManager.Instance.TournamentManager.RequestTournament(machineName, 30, null, ShowCannotConnectScreen);
				UserManager.Instance.User.ClearTournamentForMachine(machineName);			
				ToggleScreen(SCREEN_CONNECTING);
			}
			
			ready = false;
		}
		else 
		{
			// Refreshes wait until no ladder card is mid-animation, so updates don't overlap.
			if(PlayerContainer1.Animating || PlayerContainer2.Animating || PlayerContainer3.Animating)
			{
				return;
			}
			
			int place = UserManager.Instance.User.GetPlaceInTournament(machineName);
			
			TimeSpan ladderTick = now - LastLadderUpdateTime;
			TimeSpan poolTick = now - LastPoolUpdateTime;
			
			bool doLastUpdate = false;
			
			// In the final second one forced refresh runs, even if the one-second and five-second
			// intervals have not passed.
			if(totalSeconds < 1 && !HasDoneLastSecondUpdate)
			{
				doLastUpdate = true;
				HasDoneLastSecondUpdate = true;
			}
			
			// Update prize pool
			if(poolTick.TotalSeconds > 1 || doLastUpdate)
			{
				PrizeRewardValue = tournament.CurrentRewardPool;
				
				if(place == lastPlaceInTournament)  // tournament manager handles what to do when a place has just changed)
				{
					UserManager.Instance.User.StepTournament(machineName);  // do a local animated update
				}
				
				LastPoolUpdateTime = now;
			}
			
			// Update ladder screen
			if(ladderTick.TotalSeconds > 5 || doLastUpdate)
			{
				if(ladderTick.TotalSeconds > 5)
				{
					UpdatePlaceDisplay();
				}
				
				LastLadderUpdateTime = now;
			}
			
			lastPlaceInTournament = place;
		}
	}

	/// <summary>
	/// Redraws the ladder with animation, only when the manager is ready and the user has a
	/// tournament for the stored name.
	/// </summary>
	public void UpdatePlaceDisplay()
	{
		if(PersistedLogicManager.Instance != null && PersistedLogicManager.Instance.TournamentManager != null && PersistedLogicManager.Instance.TournamentManager.Ready)
		{
			Tournament tournament = UserManager.Instance.User.GetTournamentForMachine(machineName);
			
			if(tournament != null)
			{
				UpdatePlaceDisplay(UserManager.Instance.User, tournament, true);
			}
		}	
	}
	
	///
	/// Update the visual timer on the tournament.
	/// Returns true (finished) false (still running)
	/// 
	private bool UpdateTimer(double totalSeconds, TimeSpan tournamentTimeLeft)
	{
		// Without the timer widgets it still reports whether time has run out, so UpdateTimerBar's
		// end handling keeps working.
		if(TimerBlackBar == null || TimerValue == null || ProgressBar == null)
		{
			return totalSeconds <= 0;
		}
		
		// The bar grows with elapsed time across 160 units. For 300 s total and 75 s left, (300 -
		// 75) / 300 * 160 = 120; the width never goes below 0.
		TimerBlackBar.dimensions = new Vector2((float) Math.Max((TournamentTime - totalSeconds) / TournamentTime * 160, 0), 45);
		
		bool done = false;
		
		if(totalSeconds <= 0)
		{
			TimerValue.text = "Time's Up!";
			TimerValue.color = new Color(255, 150, 0, 255);
			
			ProgressBar.SetSprite("Timer-Red");	
			
			done = true;
		}
		
		// Phases: above a quarter of the total the text shows mm:ss in blue-green; above 10 s it
		// shows m:ss in yellow; from 1 s it shows bare seconds in red; below 1 s it shows "Time's
		// Up!" and reports done.
		if(totalSeconds > TournamentTime / 4)
		{
			TimerValue.text = string.Format("{0:00}:{1:00}", tournamentTimeLeft.Minutes, tournamentTimeLeft.Seconds);
			TimerValue.color = new Color(0.2f, 0.59f, 1f, 1f);
			
			ProgressBar.SetSprite("Timer-Green");	
		}
		else if(totalSeconds > 10)
		{
			TimerValue.text = string.Format("{0}:{1:00}", tournamentTimeLeft.Minutes, tournamentTimeLeft.Seconds);
			TimerValue.color = new Color(255, 255, 0, 255);
			
			ProgressBar.SetSprite("Timer-Yellow");	
		}
		else if(totalSeconds >= 1)
		{			
			TimerValue.text = string.Format("{0}", tournamentTimeLeft.Seconds);
			TimerValue.color = new Color(255, 0, 0, 255);
			
			ProgressBar.SetSprite("Timer-Red");			
		}
		else
		{
			TimerValue.text = "Time's Up!";
			TimerValue.color = new Color(255, 150, 0, 255);
			
			ProgressBar.SetSprite("Timer-Red");
			
			done = true;
		}
		
		return done;
	}

	/// <summary>
	/// Lays out the three ladder cards around the local player's place. With update false the cards
	/// are set at once; with true they animate, each with its own start delay.
	/// </summary>
	protected void UpdatePlaceDisplay(User user, Tournament tournament, bool update)
	{
		if(PlayerContainer1 == null)
		{
			return;
		}
		int place = user.GetPlaceInTournament(machineName);
		bool hasWon = tournament.HasWonOneSpin;
		
		// Visible ladder size: opponents scoring at least opponentMinScore, but never fewer than
		// 3.
		int max = Math.Max(tournament.Opponents.Where(entrant => entrant.CurrentScore >= opponentMinScore).Count(), 3);
		
		// The layouts below read up to three opponents, so a short list draws nothing.
		if(tournament.Opponents.Count < 3)
		{
			return;
		}
		
		int rank1 = 0;
		int rank2 = 0;
		int tier1 = 0;
		int tier2 = 0;
		TournamentPlayerCard container1;
		TournamentPlayerCard container2;
		TournamentPlayerCard container3;
		float containerPos1 = 0;
		float containerPos2 = 0;
		float containerPos3 = 0;
		TournamentEntrant entrant1;
		TournamentEntrant entrant2;
		
		// A player who has won a spin and sits inside the ladder is shown among neighbours. At
		// place 0, opponents 0 and 1 follow at ranks 1 and 2. At a later place, the local card is
		// PlayerContainer2 in the middle, between opponents place-1 and place. Otherwise the local
		// card is PlayerContainer3 at the bottom, under the last two ladder entries.
		if(hasWon && place > -1 && place < max)
		{
			if(place == 0)
			{
				rank1 = 1;
				rank2 = 2;
				
				entrant1 = tournament.Opponents[0];
				entrant2 = tournament.Opponents[1];
				
				container1 = PlayerContainer1;
				container2 = PlayerContainer2;
				
				containerPos1 = 1f;
				containerPos2 = 2f;
			}
			else
			{	
				rank1 = place - 1;
				rank2 = place + 1;
			
				entrant1 = tournament.Opponents[place - 1];
				entrant2 = tournament.Opponents[place];
				
				container1 = PlayerContainer2;
				container2 = PlayerContainer1;
				
				containerPos1 = 2f;
				containerPos2 = 1f;
			}
				
			container3 = PlayerContainer3;
			containerPos3 = 3f;
		}
		else
		{	
			// For a ladder size of 10, this shows Opponents[8] and Opponents[9] as ranks 8 and 9.
			rank1 = max - 2;
			rank2 = max - 1;
		
			entrant1 = tournament.Opponents[rank1];
			entrant2 = tournament.Opponents[rank2];
			
			container1 = PlayerContainer3;
			container2 = PlayerContainer1;
			container3 = PlayerContainer2;
			
			containerPos1 = 3f;
			containerPos2 = 1f;
			containerPos3 = 2f;
		}
		
		// The place is capped at the ladder size, so someone ranked beyond it is shown as the
		// bottom slot.
		int totalPlace = Math.Min(place, max);
		
		// When the place is unchanged, worse, or shown for the first time, positions 1 to 3 are
		// mirrored (1 becomes 3, 3 becomes 1), which reverses the order in which the cards
		// animate.
		if(OldRank <= totalPlace || OldRank == -1)
		{
			containerPos1 = 4f - containerPos1;
			containerPos2 = 4f - containerPos2;
			containerPos3 = 4f - containerPos3;
		}
		
		OldRank = totalPlace;
		
		VIPConfig vipConfig = PlatformConstants.GetConfig<VIPConfig>();
		if (vipConfig == null)
		{
			throw new InvalidOperationException("VIPConfig not defined to show TournamentWindow");
		}

		// Tier is the highest index whose point requirement the entrant meets, scanning from tier
		// 1. With requirements 0, 100 and 500, 250 points stops at index 2 and gives tier 1. 600
		// points never stops, so it keeps the top tier, 2.
		tier1 = vipConfig.Tiers.Length - 1;	
		
		for(int i=1; i<vipConfig.Tiers.Length; i++)
		{
			if(entrant1.VIPPoints < vipConfig.Tiers[i].PointRequirement)
			{
				tier1 = i-1;
				break;
			}
		}
		
		tier2 = vipConfig.Tiers.Length - 1;	
		for(int i=1; i<vipConfig.Tiers.Length; i++)
		{
			if(entrant2.VIPPoints < vipConfig.Tiers[i].PointRequirement)
			{
				tier2 = i-1;
				break;
			}
		}
		
		if(update)
		{
			// The delay is (position - 1) * 0.125 s, so positions 1, 2 and 3 start at 0, 0.125 and
			// 0.25 s. The animated path shows the capped place, while the non-animated path below
			// shows the raw place.
			container1.UpdateInfo(localPlayer, totalPlace, VIPUserEx.CalculateVIPTier(user), (long)tournament.UserCurrentScore, true, hasWon, (containerPos1 - 1) * (0.5f / 4f));
			container2.UpdateInfo(entrant1.Player, rank1, tier1, (long)entrant1.CurrentScore, false, true, (containerPos2 - 1) * (0.5f / 4f));
			container3.UpdateInfo(entrant2.Player, rank2, tier2, (long)entrant2.CurrentScore, false, true, (containerPos3 - 1) * (0.5f / 4f));
		}
		else
		{
			container1.SetInfo(localPlayer, place, VIPUserEx.CalculateVIPTier(user), (long)tournament.UserCurrentScore, true, hasWon);
			container2.SetInfo(entrant1.Player, rank1, tier1, (long)entrant1.CurrentScore, false, true);
			container3.SetInfo(entrant2.Player, rank2, tier2, (long)entrant2.CurrentScore, false, true);
		}
		
		// The player pick widget always gets the raw place and the won-spin state, whichever card
		// path ran.
		PlayerPick.UpdateInfo(localPlayer, place, hasWon);
	}
	
	public bool IsOpen()
	{		
		return Open;
	}
}
