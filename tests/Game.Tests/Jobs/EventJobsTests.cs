using System;
using System.Linq;
using Engine;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	// The events' jobs from the start, as example/Host runs them.
	[Collection("Engine")]
	public class EventJobsTests
	{
		// Opens Classic7s from the lobby, waits for its spin button (and the condition), and closes the dialogs it opens with.
		static SimpleMachineRoot EnterClassic7s(Func<bool> ready = null)
		{
			// Entering from the lobby needs the machine's card shown; a timeout fails the test
			// here rather than in a later click.
			Assert.True(Until(() => GameRun.Shown("Card_Classic7s")));
			Program.Click("Card_Classic7s");
			// With no condition given, only the spin button is waited for; the condition and the
			// button must hold in the same frame.
			Assert.True(Until(() => (ready == null || ready()) && GameRun.Shown("SpinButton")));
			// The condition never holds, so this always runs the full 2 seconds, letting the
			// dialogs the machine opens on entry show before they are closed.
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			return UnityEngine.Object.FindObjectOfType<SimpleMachineRoot>();
		}

		// Runs frames until the condition holds, giving the web requests (real time) their time: at most the given real seconds.
		static bool Until(Func<bool> condition, double seconds = 60)
		{
			// Real time, not game time, bounds the wait, so a slow server fails the test after the
			// given seconds instead of hanging it.
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			// The condition is checked before any frame runs, so one that already holds returns
			// true without stepping.
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > seconds)
				{
					return false;
				}
				EngineLoop.Step();
				// Yields a millisecond each frame so the web requests' own threads can progress.
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		// Runs until a dialog of the type shows, closing the other dialogs that show before it (level-ups, offers) as the player would.
		static T Next<T>() where T : DialogView
		{
			Assert.True(Until(() =>
			{
				// Copied to a list first, since closing a dialog can change the set being
				// enumerated.
				foreach (DialogView other in UnityEngine.Object.FindObjectsOfType<DialogView>().Where(d => d.gameObject.activeInHierarchy && !(d is T)).ToList())
				{
					other.Close();
				}
				return GameRun.Active<T>() != null;
			}));
			// Its Start runs before the next frame's Update.
			EngineLoop.Step();
			return GameRun.Active<T>();
		}

		// A new player: the lobby opens with the daily bonus first, collected, the running sweepstakes' intro and the scratcher
		// event's intro behind it, closed (but in the sweepstakes' own test); the dialogs queued behind them follow.
		static void ToLobbyPastDailyBonus(bool closeSweepstakes = true)
		{
			GameRun.Start();
			Assert.True(Until(() => GameRun.Shown("CollectButton")));
			Program.Click("CollectButton");
			Assert.True(Until(() => GameRun.Shown("SweepstakesCloseButton")));
			if (closeSweepstakes)
			{
				Program.Click("SweepstakesCloseButton");
				// Closes the scratcher event's intro that follows the sweepstakes'.
				Assert.True(Until(() => GameRun.Shown("DialogXButton")));
				Program.Click("DialogXButton");
			}
		}

		[Fact]
		public void GameEventOfTheRemoteConfigOpensItsDialogInTheLobby()
		{
			ToLobbyPastDailyBonus();
			GameEvent ev = GameEventManager.Instance.ActiveEvent;
			Assert.True(Until(() => GameRun.Active<GameEventDialog>() != null));
			// The first dialog of this type is the promotion queue's; closing it brings the game
			// event's.
			Program.Click("EventCloseButton");
			Assert.True(Until(() => GameRun.Active<GameEventDialog>() != null && GameRun.Active<GameEventDialog>().ComingSoon.text == ev.ComingSoon));
			GameEventDialog dialog = GameRun.Active<GameEventDialog>();
			Assert.Equal("HappyHour", ev.Key);
			Assert.Equal(ev.ComingSoon, dialog.ComingSoon.text);
			Assert.EndsWith("Days Remaining", dialog.TimeRemaining.text);
			// Showing the dialog stamps its seen key into the player's dates.
			Assert.True(UserManager.Instance.User.Dates.ContainsKey(ev.GetDialogSeenKey()));
			Program.Click("EventCloseButton");
			Assert.True(Until(() => GameRun.Active<GameEventDialog>() == null));
		}

		[Fact]
		public void GameEventWhoseDatesHavePassedIsNotActive()
		{
			ToLobbyPastDailyBonus();
			GameEvent ev = GameEventManager.Instance.ActiveEvent;
			// An end date a minute in the past is enough to make the event inactive on the next
			// query.
			ev.Conditions.OfType<DateRangeCondition>().First().EndDate = DateTime.Now.AddMinutes(-1);
			Assert.Null(GameEventManager.Instance.ActiveEvent);
			Assert.Equal("N/A", GameEventManager.Instance.FormatRemainingTime(ev));
		}
	
		[Fact]
		public void PromotionQueueRunsItsFirstEventAndShowsItsDialogBeforeTheGameEvent()
		{
			ToLobbyPastDailyBonus();
			// Single fails unless exactly one promotion event is active.
			PromotionEvent first = GameEventManager.Instance.ActivePromotionEvents().Single();
			Assert.Equal("StoreWeek", first.Key);
			Assert.True(Until(() => GameRun.Active<GameEventDialog>() != null));
			Assert.Equal(first.ComingSoon, GameRun.Active<GameEventDialog>().ComingSoon.text);
			Assert.True(UserManager.Instance.User.Dates.ContainsKey(first.GetDialogSeenKey()));
		}

		[Fact]
		public void PromotionQueueSkipsAnEventThePlayerHasSeen()
		{
			ToLobbyPastDailyBonus();
			// Emptying the active list makes the queue pick again, now skipping the seen event.
			UserManager.Instance.User.ActivePromotionalEvents.Clear();
			UserManager.Instance.User.SeenPromotionalEvents.Add("StoreWeek");
			Assert.Equal("StoreWeekend", GameEventManager.Instance.ActivePromotionEvents(false).Single().Key);
		}
	
		// The raffle of the remote config's machine event on Classic7s, from level 1. Its info dialog offers the highest
		// bet and the lowest that qualifies (500), each spin at one drops a ticket, and each ticket is a chance to win the
		// raffle: the pre-bonus dialog, the bonus game, and the win dialog paying the multiplier (2) times the round's average
		// bet. The raffle takes its tickets: the next round, at the highest bet, starts from none and pays on its own bets.
		[Fact]
		public void MachineEventRafflePaysOnceForTheTicketsOfItsRound()
		{
			GameRun.ToLobby();
			SimpleMachineRoot root = EnterClassic7s(() => GameRun.Shown("MachineEventTop"));
			UILogic ui = UnityEngine.Object.FindObjectOfType<UILogic>();
			// The lowest qualifying bet (500) runs first and the highest second, so the second
			// round also shows that tickets start again from zero.
			foreach (string bet in new[] { "BetButton2", "BetButton1" })
			{
				Program.Click("MachineEventTop");
				Assert.Equal("500", Next<MachineEventInfoDialog>().Bet2Text.text);
				Program.Click(bet);
				double amount = UserManager.Instance.User.BetAmount;
				int tickets = 0;
				do
				{
					// Caps a round at 40 spins; the 41st fails the test instead of looping on.
					Assert.True(++tickets <= 40);
					Program.Click("SpinButton");
					Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 60f));
					// The dialogs a spin brings (level-ups, offers) are closed until the raffle's shows or none is left.
					Assert.True(Until(() =>
					{
						foreach (DialogView other in UnityEngine.Object.FindObjectsOfType<DialogView>().Where(d => d.gameObject.activeInHierarchy && !(d is MachineEventPreBonusDialog)).ToList())
						{
							other.Close();
						}
						// Stops when the raffle's dialog shows or when no dialog is current or
						// queued, which ends one spin's iteration.
						return GameRun.Active<MachineEventPreBonusDialog>() != null || ui.DialogManager.GetCurrentDialogs().Count + ui.DialogManager.GetQueuedDialogs().Count == 0;
					}));
				}
				while (GameRun.Active<MachineEventPreBonusDialog>() == null);
				// One ticket per spin, so the collected count equals the spins of the round.
				Assert.Equal(tickets.ToString(), Next<MachineEventPreBonusDialog>().CollectedText.text);
				double credits = UserManager.Instance.User.Credits;
				Program.Click("OkButton");
				// All spins of a round are at one bet, so the average is that bet; at 500 the text
				// is "1,000".
				Assert.Equal((2 * amount).ToString("N0"), Next<MachineEventWinDialog>().WinText.text);
				Assert.Equal(credits + 2 * amount, UserManager.Instance.User.Credits);
				Program.Click("OkButton");
				Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<MainMachineEventBonusMachine>() == null));
				// The raffle took the round's tickets, so the counter reads zero.
				Assert.Equal("0", ((ClassicMachineSpecificUI)ui.CurrentSlotMachineUI).MachineEventTopResourceText.text);
			}
		}

		// The remote config's intervention for the players past level 1 (its cohort): a new player's first spin
		// passes the level, and back in the lobby the intervention's dialog offers its bonus credits, paid on OK.
		[Fact]
		public void InterventionOfThePlayersCohortShowsInTheLobbyAndPaysItsBonusCredits()
		{
			GameRun.ToLobby();
			// No intervention yet: the new player is still level 1, outside the cohort.
			Assert.Null(ConfigManager.Instance.GetActiveIntervention());
			SimpleMachineRoot root = EnterClassic7s();
			Program.Click("SpinButton");
			Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 60f));
			Assert.True(UserManager.Instance.User.Level.LevelNum >= 2);
			Program.Click("BackButton");
			Assert.True(Until(() => GameRun.Active<InterventionDialog>() != null));
			Assert.Equal("25,000", GameRun.Active<InterventionDialog>().BonusText.text);
			double credits = UserManager.Instance.User.Credits;
			Program.Click("InterventionOkButton");
			// The bonus is paid on the click itself, without waiting frames.
			Assert.Equal(credits + 25000, UserManager.Instance.User.Credits);
			Assert.Null(GameRun.Active<InterventionDialog>());
		}

		// Classic7s has a tournament (game config, TournamentsV2): its window joins the bracket of the player's bet
		// from the server, and a spin counts its bet and win into the player's score and the prize pool that the window shows.
		[Fact]
		public void TournamentWindowOfTheMachineCountsTheSpinIntoTheScoreAndThePrizePool()
		{
			GameRun.ToLobby();
			User user = UserManager.Instance.User;
			SimpleMachineRoot root = EnterClassic7s(() => GameRun.Active<TournamentWindow>() != null && user.HasTournamentStarted("Global500"));
			Program.Click("SpinButton");
			// The spin's result is read right after the click, before the reels stop.
			Spin spin = root.LastSpinResult.Spin;
			Tournament tournament = user.GetTournamentForMachine("Global500");
			Assert.Equal(1, tournament.UserSpinCount);
			Assert.Equal(spin.BetAmount, tournament.UserTotalBet);
			Assert.Equal(spin.GetCreditsAwarded(), tournament.UserCurrentScore);
			// The window's text updates over later frames, so it is polled.
			Assert.True(Until(() => GameRun.Active<TournamentWindow>().PrizePoolValue.text == spin.BetAmount.ToString("N0")));
			// The window's button opens its more-info screen over the modal background, whose tap closes it.
			Program.Click("CloseButton");
			Assert.True(GameRun.Active<TournamentWindow>().WindowScreen.Open);
			Program.Click("ModalBG");
			Assert.False(GameRun.Active<TournamentWindow>().WindowScreen.Open);
		}

		// The remote config's sweepstakes runs: the lobby shows its intro once, whose Enter button opens the store; a
		// paid package gives its entries for each dollar.
		[Fact]
		public void SweepstakesIntroLeadsToTheStoreWhosePurchaseGivesEntriesForEachDollar()
		{
			ToLobbyPastDailyBonus(false);
			// Having shown once, the intro is not asked for again.
			Assert.False(SweepstakesMananger.Instance.ShouldShowIntoDialog());
			Program.Click("SweepstakesEnterButton");
			Next<VIPPurchaseDialog>();
			// Lets the next purchase succeed.
			IAP.AllowNextPurchase = true;
			Program.Click("Buy6");
			Assert.True(Until(() => GameRun.Shown("CelebrationCloseButton")));
			Assert.Equal(49, SweepstakesMananger.Instance.GetActiveSweepstakesCount());
		}

		// A player who has spun a machine more than 100 times is asked, on leaving it, to rate it (NPS). The submit
		// button answers only once a rating is picked, and then pays the survey's reward.
		[Fact]
		public void NPSSurveyOnLeavingAMachineOfMoreThanAHundredSpinsPaysForARating()
		{
			GameRun.ToLobby();
			SimpleMachineRoot root = EnterClassic7s();
			User user = UserManager.Instance.User;
			// One spin then takes the count from 100 to 101, past the threshold.
			user.SetResource("Classic7s_SpinCount", 100);
			Program.Click("SpinButton");
			Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 60f));
			Assert.Equal(101, user.GetResource("Classic7s_SpinCount").Count);
			Program.Click("BackButton");
			NPSDialog survey = Next<NPSDialog>();
			double credits = user.Credits;
			Program.Click("NPSSubmitButton");
			// Without a rating, submit pays nothing.
			Assert.Equal(credits, user.Credits);
			Program.Click("Rating4");
			Program.Click("NPSSubmitButton");
			Assert.Equal(credits + 3000, user.Credits);
			Assert.Equal(1, user.GetResource("Classic7s_NPSRated").Count);
			Assert.Null(GameRun.Active<NPSDialog>());
		}

		// On the player's third session, once the lobby's bonus is collected and its timer runs, the lobby offers to
		// rate the game; five stars lead to the review page, and once rated the offer is gone.
		[Fact]
		public void RateUsButtonOfTheLobbyOpensTheRatingWhoseFiveStarsLeadToTheReview()
		{
			GameRun.ToLobby();
			User user = UserManager.Instance.User;
			// Three makes this the player's third session.
			user.GetResource("RatingSessionDays").Count = 3;
			Program.Click("DailyBonusButton");
			Assert.True(Until(() => GameRun.Shown("RateAppPostBonusUI")));
			Program.Click("RateAppPostBonusUI");
			RateAppDialogV2 dialog = Next<RateAppDialogV2>();
			// Opening the rating resets the session count and records the rating date.
			Assert.Equal(0, user.GetResource("RatingSessionDays").Count);
			Assert.True(user.GetDate("LastRatingDate").HasValue);
			Program.Click("Star5");
			Assert.True(dialog.ReviewPage.activeSelf);
			Assert.False(dialog.RatePage.activeSelf);
			Program.Click("RateReviewButton");
			Assert.True(Until(() => GameRun.Active<RateAppDialogV2>() == null && !GameRun.Shown("RateAppPostBonusUI")));
		}

		// A level-up past level 5 in a machine asks for the player's email address. A malformed address is not sent;
		// a good one is saved with the player, sent to the server and paid with the sign-up reward.
		[Fact]
		public void EmailRequestAfterALevelUpPaysItsRewardForAGoodAddressOnly()
		{
			GameRun.ToLobby();
			EnterClassic7s();
			User user = UserManager.Instance.User;
			SpinToLevel(5);
			EmailRequest dialog = Next<EmailRequest>();
			Assert.Equal("200,000 credits for your email address!", dialog.RewardText.text);
			double credits = user.Credits;
			// An address with no dot in its domain is refused; the same dialog stays open.
			Program.Run("type EmailInput player@example");
			Program.Click("EmailSubmitButton");
			Assert.Equal(credits, user.Credits);
			Assert.Same(dialog, GameRun.Active<EmailRequest>());
			Program.Run("type EmailInput player@example.com");
			Program.Click("EmailSubmitButton");
			Assert.Equal(credits + 200000, user.Credits);
			Assert.Equal("player@example.com", user.Stats.RegisteredEmail);
			// The server gets the address asynchronously, so it is polled.
			Assert.True(Until(() => Talvirio.RocketNetwork.EmailAddresses.Contains("player@example.com")));
			Assert.Null(GameRun.Active<EmailRequest>());
		}

		// Spins at each level's highest bet up to the level.
		private static void SpinToLevel(int level)
		{
			// At most 20 spins; the assert after the loop fails if the level wasn't reached.
			for (int spins = 0; spins < 20 && UserManager.Instance.User.Level.LevelNum < level; spins++)
			{
				Program.Click("BetMaxButton");
				Program.Click("SpinButton");
				// The return value is ignored; this just runs 10 seconds for the spin and its
				// level-up.
				GameRun.RunUntil(() => false, 10f);
			}
			Assert.True(UserManager.Instance.User.Level.LevelNum >= level);
		}

		// No code of the game opens NetworkIssuesDialog; with the server out of reach (the host's auto-start skipped)
		// the game's answer is to play on from what it ships: the lobby opens on the app's own config, and a game event
		// whose picture can't be downloaded shows no dialog.
		[Fact]
		public void ServerOutOfReachTheGamePlaysOnFromItsShippedConfig()
		{
			// Saved to be restored in the finally block, where a null value removes the variable
			// again.
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL"), data = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			// A port held by a socket that does not listen: every connection to it is refused at once, and no other
			// process nor the client's own end can take it while the test runs.
			System.Net.Sockets.Socket held = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
			// Port 0 lets the system pick a free port; without Listen, connections to it are
			// refused.
			held.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 0));
			int port = ((System.Net.IPEndPoint)held.LocalEndPoint).Port;
			// Resets the engine so the scene loaded below starts again under the changed
			// variables.
			EngineLoop.Reset();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
			// A new player of its own, whose files go with the test.
			string files = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GameTests-down-" + Guid.NewGuid().ToString("N"));
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", files);
			try
			{
				Scenes.Register();
				UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.First);
				Assert.True(Until(() => GameRun.Shown("CollectButton")));
				// No server reached, so the config comes from the app's own.
				Assert.Equal("App", RemoteConfig.CONFIG_LOADED_FROM);
				Assert.Equal("HappyHour", GameEventManager.Instance.ActiveEvent.Key);
				Program.Click("CollectButton");
				// Never true: runs 3 real seconds for the event's picture download to fail; the
				// result is ignored.
				Until(() => false, 3);
				Assert.Null(GameRun.Active<GameEventDialog>());
				Assert.Null(GameRun.Active<NetworkIssuesDialog>());
			}
			finally
			{
				held.Dispose();
				// A missing or locked directory is ignored so cleanup cannot hide the test's
				// outcome.
				try { System.IO.Directory.Delete(files, true); } catch (System.IO.IOException) { }
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
				Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
			}
		}
	
		// The push plugin hands its token, then a push arrives while the game runs (the host's push): PushHandler
		// (hooked by the pipeline's InitPushHandler step) records it with the device's token.
		[Fact]
		public void PushReceivedWhileActiveIsRecordedWithTheDeviceToken()
		{
			GameRun.Start();
			Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>() != null));
			System.Collections.Generic.Dictionary<string, object> logged = null;
			StatsManager.Instance.LogEventHook += (name, args) =>
			{
				if (name == "pushReceivedWhileActive")
				{
					logged = args;
				}
			};
			GameObject parse = GameObject.Find(DynamicParseInitializeBehaviour.PARSE_OBJECT_NAME);
			// The token must be delivered before the push so the push is recorded with it.
			parse.SendMessage("OnGcmRegistrationReceived", "device-token-1");
			Program.Run("push {\"alert\":\"Free credits!\"}");
			Assert.Equal("device-token-1", PushHandler.Instance.DeviceToken);
			Assert.NotNull(logged);
			Assert.Equal("device-token-1", logged["token"]);
		}

		// Marquee Rewards (on by the app's MarqueeRewardsConfig) from the lobby's menu: the login page refuses empty
		// fields; a wrong birthday gets the server's refusal on the failure page, its loading indicator gone; a member's account
		// number and birthday link the account through the server, whose details the account page shows, and the link pays
		// its reward.
		[Fact]
		public void MarqueeRewardsFromTheMenuLinksAMembersAccountAndPaysTheLinkReward()
		{
			GameRun.ToLobby();
			// Uses whichever of the two menu buttons the lobby shows.
			string menu = UnityEngine.Object.FindObjectOfType<LobbyOrthoLogic>().MenuButtonSM.gameObject.activeSelf ? "MenuButtonSM" : "MenuButton";
			Program.Click(menu);
			Assert.True(Until(() => GameRun.Shown("MarqueeButton")));
			Program.Click("MarqueeButton");
			MarqueeDialog dialog = Next<MarqueeDialog>();
			Program.Click("MarqueeIntroOkButton");
			// Both fields still empty here.
			Program.Click("MarqueeLoginOkButton");
			Assert.True(dialog.InvalidEntryText.gameObject.activeSelf);
			Program.Run("type MarqueeAccountInput 1234567");
			Program.Run("type MarqueeBirthdayInput 01021981");
			Program.Click("MarqueeLoginOkButton");
			Assert.True(Until(() => GameRun.Shown("MarqueeFailOkButton")));
			Assert.Equal("Invalid Account", dialog.FailPageTitle.text);
			Assert.False(dialog.Loading.activeSelf);
			Program.Click("MarqueeFailOkButton");
			Program.Click(menu);
			Assert.True(Until(() => GameRun.Shown("MarqueeButton")));
			Program.Click("MarqueeButton");
			// The dialog was closed and reopened, so the new instance is fetched.
			dialog = Next<MarqueeDialog>();
			Program.Click("MarqueeIntroOkButton");
			Program.Run("type MarqueeAccountInput 1234567");
			Program.Run("type MarqueeBirthdayInput 01021980");
			// Read before the successful login, so the difference is the link reward alone.
			double credits = UserManager.Instance.User.Credits;
			Program.Click("MarqueeLoginOkButton");
			Assert.True(Until(() => GameRun.Shown("MarqueeAccountOkButton")));
			Assert.Equal("Gold", dialog.TierLevel.text);
			Assert.Equal("2,500", dialog.TierPoints.text);
			Assert.Equal(credits + 100000, UserManager.Instance.User.Credits);
			Assert.True(MarqueeRewardsManager.Instance.IsLinked());
		}

		// With the real-time tournament stand-in that GAME_RT_PORT names in the served remote config, the spins of a
		// machine post their bets and wins; back in the lobby the weekly leaders button shows the player's rank that the
		// stand-in computed, and its summary the week's score (the wins).
		[Fact]
		public void WeeklyLeadersOfTheLobbyShowTheRankAndScoreOfThePlayersSpinsThisWeek()
		{
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			Environment.SetEnvironmentVariable("GAME_RT_PORT", ((System.Net.IPEndPoint)probe.LocalEndpoint).Port.ToString());
			probe.Stop();
			try
			{
				GameRun.ToLobby();
				Assert.True(Until(() => GameRun.Shown("WeeklyLeadersButton") && GameRun.Shown("Card_Classic7s")));
				// No spins this week yet, so no rank.
				Assert.Equal("---", UnityEngine.Object.FindObjectOfType<WeeklyLeadersLobbyLogic>().WeeklyLeadersRank.text);
				SimpleMachineRoot root = EnterClassic7s();
				long won = 0;
				// At most 10 spins, stopping at the first that wins.
				for (int i = 0; i < 10 && won == 0; i++)
				{
					Program.Click("SpinButton");
					won += (long)root.LastSpinResult.Spin.GetCreditsAwarded();
					Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 60f));
				}
				Assert.True(won > 0);
				Program.Click("BackButton");
				Assert.True(Until(() => GameRun.Shown("WeeklyLeadersButton")));
				Assert.Equal("1", UnityEngine.Object.FindObjectOfType<WeeklyLeadersLobbyLogic>().WeeklyLeadersRank.text);
				// Closes what the lobby opened so nothing covers the leaders button.
				GameRun.CloseDialogs();
				Program.Click("WeeklyLeadersButton");
				LeadersSummaryDialog summary = Next<LeadersSummaryDialog>();
				Assert.Equal("1", summary.CurrentRankText.text);
				Assert.Equal(won.ToString("N0"), summary.CurrentScoreText.text);
				// No earlier week, so no last rank.
				Assert.Equal("---", summary.LastRankText.text);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_RT_PORT", null);
				RTTournamentManager.Instance.IPAddress = null;
				RTTournamentManager.Instance.Rejoin();
			}
		}
	}
}
