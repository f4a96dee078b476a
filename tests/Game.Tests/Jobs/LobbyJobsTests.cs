using System.Linq;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	// The lobby's carousel and menu as a player uses them from the start.
	[Collection("Engine")]
	public class LobbyJobsTests
	{
		[Fact]
		public void TheCarouselsBannerOfAMachineAboveThePlayersLevelOpensItsLockDialogAndLoadsNothing()
		{
			GameRun.ToLobby();
			Program.Click("LobbyTab_Video");
			MachineCarouselLogic banner = Object.FindObjectOfType<MachineCarouselLogic>();
			// Waits until the carousel and its parent have both settled at x 0, so the click lands
			// on the banner.
			Assert.True(GameRun.RunUntil(() => banner.transform.localPosition.x == 0f && banner.transform.parent.localPosition.x == 0f));
			GameRun.CloseDialogs();
			Program.Click("CarouselBanner");
			MachineLockDialog dialog = null;
			Assert.True(GameRun.RunUntil(() => (dialog = Object.FindObjectOfType<MachineLockDialog>()) != null, 5f));
			// A new player is at level 1, below this machine's level.
			Assert.Equal("Symbol Call-Out unlocks at Level 2", dialog.BodyText.text);
			Program.Click("LockOkButton");
			GameRun.RunUntil(() => false, 3f);
			Assert.Null(Object.FindObjectOfType<MachineLockDialog>());
			// Closing the lock dialog leaves the player in the lobby with no machine loaded.
			Assert.Null(Object.FindObjectOfType<SimpleMachineRoot>());
		}

		// The back key: in a machine it returns to the lobby; in the lobby it asks whether to quit, and yes quits the game.
		[Fact]
		public void TheBackKeyLeavesTheMachineForTheLobbyWhereItAsksToQuitTheGame()
		{
			GameRun.ToLobby();
			Program.Click("Card_Classic7s");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("SpinButton")));
			Program.Run("key Escape");
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<LobbyOrthoLogic>() != null && Object.FindObjectOfType<SimpleMachineRoot>() == null));
			GameRun.CloseDialogs();
			Program.Run("key Escape");
			GenericDialog dialog = null;
			Assert.True(GameRun.RunUntil(() => (dialog = GameRun.Active<GenericDialog>()) != null, 5f));
			Assert.Equal("Quit Game", dialog.TitleText.text);
			Program.Run("wait 1");
			Program.Click("DialogOkButton");
			// Yes only sets the engine's quit request, which is what the test checks.
			Assert.True(EngineLoop.QuitRequested);
		}

		[Fact]
		public void TheMenuMutesTheGameOpensSupportAndTermsAndOnceClosedTheLobbyPagesOnAndBackAndItsCardsStillPlay()
		{
			GameRun.ToLobby();
			GameRun.CloseDialogs();
			LobbyOrthoLogic lobby = Object.FindObjectOfType<LobbyOrthoLogic>();
			// The lobby shows the small menu button beside the piggy bank when that experiment is on.
			string menuButton = lobby.MenuButtonSM.gameObject.activeSelf ? "MenuButtonSM" : "MenuButton";
			Program.Click(menuButton);
			MenuDialog menu = null;
			Assert.True(GameRun.RunUntil(() => (menu = Object.FindObjectOfType<MenuDialog>()) != null, 5f));
			// The menu opened from the lobby has no help button.
			Assert.False(menu.HelpButton.gameObject.activeSelf);
			Program.Click("MuteAll");
			Assert.True(UserManager.Instance.User.MuteAll);
			// Muting also sets the listener volume to 0, and the gray button sets it back to 1.
			Assert.Equal(0f, AudioListener.volume);
			Program.Click("MuteAllGray");
			Assert.Equal(1f, AudioListener.volume);
			Program.Click("SupportButton");
			GenericDialog support = null;
			Assert.True(GameRun.RunUntil(() => (support = Object.FindObjectsOfType<GenericDialog>().FirstOrDefault(d => d.gameObject.activeInHierarchy)) != null));
			Assert.Contains("Support id: " + UserManager.Instance.User.UserID, support.BodyText.text);
			Program.Click("DialogXButton");
			GameRun.RunUntil(() => false, 2f);
			Assert.DoesNotContain(Object.FindObjectsOfType<GenericDialog>(), d => d.gameObject.activeInHierarchy);
			Program.Click(menuButton);
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("TOSButton"), 5f));
			Program.Click("TOSButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<TermsOfServiceDialog>() != null));
			Program.Click("TermsCloseButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<TermsOfServiceDialog>() == null, 2f));
			// The next pages show the later columns' cards; at the end of the cards it stays put; the previous pages come back.
			Program.Click("NextPageButton");
			GameRun.RunUntil(() => false, 1f);
			Assert.True(GameRun.Shown("Card_Pyramid") && !GameRun.Shown("Card_Classic7s"));
			// NaN never equals a position, so the loop always makes its first pass.
			float last = float.NaN;
			for (int i = 0; i < 10 && last != lobby.PageContainer.position.x; i++)
			{
				last = lobby.PageContainer.position.x;
				Program.Click("NextPageButton");
				GameRun.RunUntil(() => false, 1f);
			}
			// The page stayed in the same place after a click, so the last page has been reached.
			Assert.Equal(last, lobby.PageContainer.position.x);
			for (int i = 0; i < 10 && !GameRun.Shown("Card_Classic7s"); i++)
			{
				Program.Click("PrevPageButton");
				GameRun.RunUntil(() => GameRun.Shown("Card_Classic7s"), 2f);
			}
			Assert.True(GameRun.Shown("Card_Classic7s"));
			Program.Click("Card_Classic7s");
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<SimpleMachineRoot>() != null));
		}

		// The hourly machine's first spin press starts its bonus session; the session's end (its half minute counts in real
		// time, as the game counts it: the test ends it at once) shows the spin-stats dialog, totalling what its spins won.
		[Fact]
		public void TheHourlyMachinesBonusSessionEndsInTheSpinStatsDialogTotallingItsWins()
		{
			GameRun.ToLobby();
			Program.Click("LobbyTab_Classic");
			GameRun.RunUntil(() => false, 1f);
			Program.Click("Card_HourlyBonus");
			HourlyBonusMachineRoot root = null;
			Assert.True(GameRun.RunUntil(() => (root = Object.FindObjectOfType<HourlyBonusMachineRoot>()) != null));
			GameRun.RunUntil(() => false, 3f);
			GameRun.CloseDialogs();
			Program.Click("SpinButton");
			// The first press starts the bonus session and does not spin.
			GameRun.RunUntil(() => false, 4f);
			// Seeded once the session has started, so the ten spins draw the same values on every
			// run.
			UnityEngine.Random.InitState(7);
			// A set, so a click that did not start a new spin counts its result only once.
			System.Collections.Generic.HashSet<FeatureActionResult> spins = new System.Collections.Generic.HashSet<FeatureActionResult>();
			for (int i = 0; i < 10; i++)
			{
				Program.Click("SpinButton");
				spins.Add(root.LastSpinResult);
				GameRun.RunUntil(() => false, 2f);
			}
			double won = spins.Sum(r => r.Spin.GetCreditsAwarded());
			Assert.True(won > 0);
			// Waits for the credit display to catch up with the balance before the session ends.
			Assert.True(GameRun.RunUntil(() => root.UI.CurrentSlotMachineUI.CreditDisplay.text == UserManager.Instance.User.Credits.ToString("N0"), 10f));
			((HourlyMachineSpecificUI)root.UI.CurrentSlotMachineUI).SessionTimer.SetEnd(System.DateTime.UtcNow);
			SpinStatsDialog dialog = null;
			Assert.True(GameRun.RunUntil(() => (dialog = GameRun.Active<SpinStatsDialog>()) != null, 10f));
			// Gives the dialog time to count its total up.
			GameRun.RunUntil(() => false, 4f);
			Assert.Equal(won.ToString("N0"), dialog.TotalAmountText.text);
			Program.Click("StatsCollectButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<SpinStatsDialog>() == null && GameRun.Shown("UnlockBonusSessionButton") && !GameRun.Shown("SpinButton"), 3f));
		}

		// The hourly machine's back button and the menu's map (its spins are free, but not free spins) return to the lobby, and
		// so does a classic (GameLogic) machine's back button.
		[Fact]
		public void TheBackButtonAndTheMenusMapReturnToTheLobbyFromTheHourlyAndTheClassicMachines()
		{
			GameRun.ToLobby();
			// Two ways out of the hourly machine: its back button, and the small menu button
			// followed by the map.
			foreach (string[] clicks in new[] { new[] { "BackButton" }, new[] { "MenuButtonSM", "MapButton" } })
			{
				Program.Click("LobbyTab_Classic");
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("Card_HourlyBonus"), 5f));
				Program.Click("Card_HourlyBonus");
				Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<HourlyBonusMachineRoot>() != null));
				GameRun.RunUntil(() => false, 3f);
				GameRun.CloseDialogs();
				foreach (string click in clicks)
				{
					Program.Click(click);
					GameRun.RunUntil(() => false, 1f);
				}
				Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<LobbyOrthoLogic>() != null && Object.FindObjectOfType<SimpleMachineRoot>() == null));
			}
			Program.Click("LobbyTab_Classic");
			GameRun.RunUntil(() => false, 1f);
			Program.Click("NextPageButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("Card_Pyramid"), 5f));
			Program.Click("Card_Pyramid");
			// This machine runs on GameLogic rather than SimpleMachineRoot.
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<GameLogic>() != null));
			GameRun.RunUntil(() => false, 3f);
			GameRun.CloseDialogs();
			Program.Click("BackButton");
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<LobbyOrthoLogic>() != null && Object.FindObjectOfType<GameLogic>() == null));
		}
	}
}
