using System;
using System.Linq;
using Engine;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	// The events' jobs (60-71) from the start, as example/Host runs them.
	[Collection("Engine")]
	public class EventJobsTests
	{
		static T Active<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
		}

		static bool Shown(string name)
		{
			return UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Any(i => i.gameObject.name == name && i.gameObject.activeInHierarchy);
		}

		// Runs frames until the condition holds, giving the web requests (real time) their time: at most the given real seconds.
		static bool Until(Func<bool> condition, double seconds = 20)
		{
			System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > seconds)
				{
					return false;
				}
				EngineLoop.Step();
				System.Threading.Thread.Sleep(1);
			}
			return true;
		}

		// A new player: the lobby opens with the daily bonus first, collected; the dialogs queued behind it follow.
		static void ToLobbyPastDailyBonus()
		{
			GameRun.Start();
			Assert.True(Until(() => Shown("CollectButton")));
			Program.Click("CollectButton");
		}

		[Fact]
		public void GameEventOfTheRemoteConfigOpensItsDialogInTheLobby()
		{
			ToLobbyPastDailyBonus();
			GameEvent ev = GameEventManager.Instance.ActiveEvent;
			Assert.True(Until(() => Active<GameEventDialog>() != null));
			Program.Click("EventCloseButton");
			Assert.True(Until(() => Active<GameEventDialog>() != null && Active<GameEventDialog>().ComingSoon.text == ev.ComingSoon));
			GameEventDialog dialog = Active<GameEventDialog>();
			Assert.Equal("HappyHour", ev.Key);
			Assert.Equal(ev.ComingSoon, dialog.ComingSoon.text);
			Assert.EndsWith("Days Remaining", dialog.TimeRemaining.text);
			Assert.True(UserManager.Instance.User.Dates.ContainsKey(ev.GetDialogSeenKey()));
			Program.Click("EventCloseButton");
			Assert.True(Until(() => Active<GameEventDialog>() == null));
		}

		[Fact]
		public void GameEventWhoseDatesHavePassedIsNotActive()
		{
			ToLobbyPastDailyBonus();
			GameEvent ev = GameEventManager.Instance.ActiveEvent;
			ev.Conditions.OfType<DateRangeCondition>().First().EndDate = DateTime.Now.AddMinutes(-1);
			Assert.Null(GameEventManager.Instance.ActiveEvent);
			Assert.Equal("N/A", GameEventManager.Instance.FormatRemainingTime(ev));
		}
	
		[Fact]
		public void PromotionQueueRunsItsFirstEventAndShowsItsDialogBeforeTheGameEvent()
		{
			ToLobbyPastDailyBonus();
			PromotionEvent first = GameEventManager.Instance.ActivePromotionEvents().Single();
			Assert.Equal("StoreWeek", first.Key);
			Assert.True(Until(() => Active<GameEventDialog>() != null));
			Assert.Equal(first.ComingSoon, Active<GameEventDialog>().ComingSoon.text);
			Assert.True(UserManager.Instance.User.Dates.ContainsKey(first.GetDialogSeenKey()));
		}

		[Fact]
		public void PromotionQueueSkipsAnEventThePlayerHasSeen()
		{
			ToLobbyPastDailyBonus();
			UserManager.Instance.User.ActivePromotionalEvents.Clear();
			UserManager.Instance.User.SeenPromotionalEvents.Add("StoreWeek");
			Assert.Equal("StoreWeekend", GameEventManager.Instance.ActivePromotionEvents(false).Single().Key);
		}
	
		// Job 61: the raffle of the remote config's machine event on Classic7s. Its info dialog offers the qualifying bet,
		// each spin at that bet drops a ticket, the third ticket wins the raffle: the pre-bonus dialog, the bonus game, and
		// the win dialog paying the multiplier times the average bet into the credits.
		[Fact]
		public void MachineEventRaffleTicketOfAQualifyingSpinWinsItsBonus()
		{
			GameRun.ToLobby();
			Assert.True(Until(() => Shown("Card_Classic7s")));
			Program.Click("Card_Classic7s");
			Assert.True(Until(() => Shown("MachineEventTop") && Shown("SpinButton")));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			Program.Click("MachineEventTop");
			Assert.True(Until(() => Active<MachineEventInfoDialog>() != null));
			Assert.Equal("1,000", Active<MachineEventInfoDialog>().Bet2Text.text);
			Program.Click("BetButton2");
			Assert.Equal(1000, UserManager.Instance.User.BetAmount);
			SimpleMachineRoot root = UnityEngine.Object.FindObjectOfType<SimpleMachineRoot>();
			for (int spin = 0; spin < 3; spin++)
			{
				Assert.Null(Active<MachineEventPreBonusDialog>());
				Program.Click("SpinButton");
				Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 60f));
			}
			Assert.True(Until(() => Active<MachineEventPreBonusDialog>() != null));
			Assert.Equal("3", Active<MachineEventPreBonusDialog>().CollectedText.text);
			double credits = UserManager.Instance.User.Credits;
			Program.Click("OkButton");
			Assert.True(Until(() => Active<MachineEventWinDialog>() != null));
			Assert.Equal("2,000", Active<MachineEventWinDialog>().WinText.text);
			Assert.Equal(credits + 2000, UserManager.Instance.User.Credits);
			Program.Click("OkButton");
			Assert.True(Until(() => UnityEngine.Object.FindObjectOfType<MainMachineEventBonusMachine>() == null));
		}

		// Job 63: the remote config's intervention for the players past level 1 (its cohort): a new player's first spin
		// passes the level, and back in the lobby the intervention's dialog offers its bonus credits, paid on OK.
		[Fact]
		public void InterventionOfThePlayersCohortShowsInTheLobbyAndPaysItsBonusCredits()
		{
			GameRun.ToLobby();
			Assert.Null(ConfigManager.Instance.GetActiveIntervention());
			Assert.True(Until(() => Shown("Card_Classic7s")));
			Program.Click("Card_Classic7s");
			SimpleMachineRoot root = null;
			Assert.True(Until(() => (root = UnityEngine.Object.FindObjectOfType<SimpleMachineRoot>()) != null && Shown("SpinButton")));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			Program.Click("SpinButton");
			Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions(), 60f));
			Assert.True(UserManager.Instance.User.Level.LevelNum >= 2);
			Program.Click("BackButton");
			Assert.True(Until(() => Active<InterventionDialog>() != null));
			Assert.Equal("25,000", Active<InterventionDialog>().BonusText.text);
			double credits = UserManager.Instance.User.Credits;
			Program.Click("InterventionOkButton");
			Assert.Equal(credits + 25000, UserManager.Instance.User.Credits);
			Assert.Null(Active<InterventionDialog>());
		}

		// Job 70: no code of the game opens NetworkIssuesDialog; with the server out of reach (the host's auto-start skipped)
		// the game's answer is to play on from what it ships: the lobby opens on the app's own config, and a game event
		// whose picture can't be downloaded shows no dialog.
		[Fact]
		public void ServerOutOfReachTheGamePlaysOnFromItsShippedConfig()
		{
			string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL"), data = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
			System.Net.Sockets.TcpListener probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			probe.Start();
			int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			EngineLoop.Reset();
			Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
			Environment.SetEnvironmentVariable("GAME_DATA_PATH", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "GameTests-down-" + port));
			try
			{
				Scenes.Register();
				UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.First);
				Assert.True(Until(() => Shown("CollectButton")));
				Assert.Equal("App", RemoteConfig.CONFIG_LOADED_FROM);
				Assert.Equal("HappyHour", GameEventManager.Instance.ActiveEvent.Key);
				Program.Click("CollectButton");
				Until(() => false, 3);
				Assert.Null(Active<GameEventDialog>());
				Assert.Null(Active<NetworkIssuesDialog>());
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", url);
				Environment.SetEnvironmentVariable("GAME_DATA_PATH", data);
			}
		}
	
		// Job 71: the push plugin hands its token, then a push arrives while the game runs: PushHandler (hooked by the
		// pipeline's InitPushHandler step) records it with the device's token.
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
			parse.SendMessage("OnGcmRegistrationReceived", "device-token-1");
			parse.SendMessage("OnPushNotificationReceived", "{\"alert\":\"Free credits!\"}");
			Assert.Equal("device-token-1", PushHandler.Instance.DeviceToken);
			Assert.NotNull(logged);
			Assert.Equal("device-token-1", logged["token"]);
		}
	}
}
