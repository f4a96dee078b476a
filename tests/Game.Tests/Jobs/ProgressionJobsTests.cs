/*
 * Plays a new player's progression through the lobby and the machines: the daily streak, the
 * hourly bonus, the spin challenge, machine mastery, the rocket-card album, the stage map's
 * missions and the high roller's achievements. User and Find are shorthands for the current user
 * and for the first object of a type in the scene. Lobby brings the player to the lobby with the
 * streak dialog collected, and Map brings the player to the stage map. Each test clicks named
 * buttons and steps game frames until a condition holds or its time runs out, then compares the
 * user's resources and the texts on screen.
 */
using System.Linq;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	/// <summary>
	/// Belongs to the Engine collection, so xUnit runs these tests one at a time together with the
	/// other classes in that collection that share the game.
	/// </summary>
	[Collection("Engine")]
	public class ProgressionJobsTests
	{
		/// <summary>
		/// The current user, read from UserManager on each access rather than kept in a field.
		/// </summary>
		private static Engine.User User
		{
			get { return UserManager.Instance.User; }
		}

		/// <summary>
		/// The first active object of the type in the scene, or null if there is none.
		/// </summary>
		private static T Find<T>() where T : UnityEngine.Object
		{
			return Object.FindObjectOfType<T>();
		}

		// A new player in the lobby, the first day's streak dialog collected.
		private static LobbyOrthoLogic Lobby()
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => Find<LobbyOrthoLogic>() != null));
			// Waits up to 30 seconds for the first day's collect button before clicking it.
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("CollectButton"), 30f));
			Program.Click("CollectButton");
			GameRun.RunUntil(() => false, 1f);
			return Find<LobbyOrthoLogic>();
		}

		[Fact]
		public void TheFirstDaysStreakDialogGrantsItsTotalOnCollect()
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("CollectButton"), 40f));
			DailyBonusDialog dialog = Find<DailyBonusDialog>();
			double credits = User.Credits;
			Assert.Equal("Today", dialog.DayText[0].text);
			Assert.Equal("Tomorrow", dialog.DayText[1].text);
			Program.Click("CollectButton");
			// Collecting the first day pays exactly the config's StreakMultiplier; a multiplier of
			// 1,000 on 5,000 credits gives 6,000.
			Assert.Equal(credits + PlatformConstants.GetConfig<DailyBonusConfig>().StreakMultiplier, User.Credits);
			Assert.Equal(1, User.GetResource("ConsecutiveDailyBonus").Count);
			// Collecting also counts one day in the streak and stores the local date of the
			// collection.
			Assert.NotNull(User.GetDate("ConsecutiveDailyBonusLocal"));
		}

		[Fact]
		public void TheHourlyBonusPaysTheLevelsBonusOnceThenWaitsAnHour()
		{
			LobbyOrthoLogic lobby = Lobby();
			Assert.True(lobby.CanCollectDailyBonus());
			Assert.Equal("Ready", lobby.DailyBonusText.text);
			double credits = User.Credits;
			Program.Click("DailyBonusButton");
			// The lobby's DailyBonusButton pays the user level's DailyBonus.
			Assert.Equal(credits + User.Level.DailyBonus, User.Credits);
			Assert.False(lobby.CanCollectDailyBonus());
			// 1.5 seconds of game frames let the countdown tick below an hour, so its text starts
			// with 59:.
			GameRun.RunUntil(() => false, 1.5f);
			Assert.StartsWith("59:", lobby.DailyBonusText.text);
			// Clicked again before the hour is up: nothing more.
			Program.Click("DailyBonusButton");
			Assert.Equal(credits + User.Level.DailyBonus, User.Credits);
		}

		[Fact]
		public void TheShippedSpinChallengeIsActiveAndItsButtonOpensItsDialog()
		{
			LobbyOrthoLogic lobby = Lobby();
			Assert.Equal("Spin25", ChallengeManager.Instance.ActiveChallenge.Key);
			Assert.True(lobby.ChallengeButton.gameObject.activeInHierarchy);
			Program.Click("ChallengeButton");
			// The dialogs that the lobby queued before it are closed as the player would.
			Assert.True(GameRun.RunUntil(() =>
			{
				// The active dialogs are copied with ToList before any is closed, so closing them
				// does not disturb the enumeration.
				foreach (DialogView shown in Object.FindObjectsOfType<DialogView>().Where(d => d.gameObject.activeInHierarchy && !(d is TimedChallengeDialog)).ToList())
				{
					shown.Close();
				}
				return Find<TimedChallengeDialog>() != null && Find<TimedChallengeDialog>().gameObject.activeInHierarchy;
			}, 10f));
			Assert.Equal("Spin 25 times", Find<TimedChallengeDialog>().TargetText.text);
		}

		[Fact]
		public void EachSpinInAMachineCountsTowardTheSpinChallenge()
		{
			Lobby();
			Program.Click("Card_Classic7s");
			Assert.True(GameRun.RunUntil(() => Find<SimpleMachineRoot>() != null && Find<SimpleMachineRoot>().Logic != null, 30f));
			Assert.True(GameRun.RunUntil(() => Find<TimedChallengeDialog>() != null && Find<TimedChallengeDialog>().gameObject.activeInHierarchy, 10f));
			// No spins have been made yet, so the progress reads 0 of 25.
			Assert.Equal("0 / 25", Find<TimedChallengeDialog>().ProgressText.text);
			Program.Click("ChallengeCloseButton");
			GameRun.RunUntil(() => false, 1f);
			for (int i = 0; i < 3; i++)
			{
				Program.Click("SpinButton");
				// Each spin is given 5 seconds of game time to finish.
				GameRun.RunUntil(() => false, 5f);
			}
			Assert.Equal(3, User.Challenges["Spin25"].Progress);
		}

		[Fact]
		public void TheMachinesMasteryFollowsItsHighestWin()
		{
			GameRun.ToLobby();
			Program.Click("Card_Classic7s");
			Assert.True(GameRun.RunUntil(() => Find<SimpleMachineRoot>() != null && Find<SimpleMachineRoot>().Logic != null, 30f));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			SimpleMachineRoot root = Find<SimpleMachineRoot>();
			double best = 0;
			for (int i = 0; i < 5; i++)
			{
				// Each click spins once the machine is idle again.
				Assert.True(GameRun.RunUntil(() => root.MainMachineView.CanSpin(), 20f));
				// The previous result is kept so the check below can prove that the click itself
				// replaced it.
				FeatureActionResult before = root.LastSpinResult;
				Program.Click("SpinButton");
				Assert.NotSame(before, root.LastSpinResult);
				best = System.Math.Max(best, root.LastSpinResult.Spin.GetCreditsAwarded());
			}
			Assert.True(GameRun.RunUntil(() => root.MainMachineView.CanSpin(), 20f));
			// The stored highest win must equal the best award of the five spins.
			Assert.Equal(best, UserManager.Instance.GetHighestWinForMachine("Classic7s"));
			MachineMasteryUIWidget widget = Find<MachineMasteryUIWidget>();
			Assert.Equal("Bronze", widget.LevelName.text);
			// Progress counts the thresholds of 10,000, 50,000 and 100,000 that the best win
			// reached; a best of 60,000 shows 2/3.
			Assert.Equal(new[] { 10000, 50000, 100000 }.Count(t => t <= best) + "/3", widget.Progress.text);
		}

		[Fact]
		public void ASpinAtLevelEightDropsAPackThatCompletesTheAlbumAndPaysItsBonuses()
		{
			GameRun.ToLobby();
			Program.Click("Card_Classic7s");
			Assert.True(GameRun.RunUntil(() => Find<SimpleMachineRoot>() != null && Find<SimpleMachineRoot>().Logic != null, 30f));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			// The player's next spin reaches level 8, where the rocket cards begin.
			User.Exp = Engine.GameConfig.Instance.Levels.First(l => l.LevelNum == 8).RequiredExp - 1;
			Assert.True(GameRun.RunUntil(() => Find<SimpleMachineRoot>().MainMachineView.CanSpin(), 20f));
			Program.Click("SpinButton");
			// The level-up's dialogs before the pack are closed as the player would.
			Assert.True(GameRun.RunUntil(() =>
			{
				foreach (DialogView shown in Object.FindObjectsOfType<DialogView>().Where(d => d.gameObject.activeInHierarchy && !(d is RocketCardGrantDialog)).ToList())
				{
					shown.Close();
				}
				return GameRun.Shown("GrantOpenButton");
			}, 20f));
			Program.Click("GrantOpenButton");
			RocketCardGrantDialog grant = Find<RocketCardGrantDialog>();
			// The three card titles are sorted before they are compared, so their order in the
			// dialog does not matter.
			Assert.Equal(new[] { "Blue Rocket", "Gold Rocket", "Red Rocket" }, new[] { grant.RocketCard1, grant.RocketCard2, grant.RocketCard3 }.Select(c => c.Title.text).OrderBy(t => t));
			Program.Click("GrantAlbumButton");
			// The collection's bonus, then the album's, each counted up, then the album at the collection.
			foreach (string bonus in new[] { "+100,000", "+500,000" })
			{
				// Waits for each completion dialog to show its own bonus text, in turn, before
				// closing it.
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("CompleteCloseButton") && Find<RocketCardCompletionDialog>().CreditsText.text == bonus, 10f));
				Program.Click("CompleteCloseButton");
			}
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("AlbumCompletedTag"), 5f));
			Assert.StartsWith("Complete this set to earn 100,000 BONUS CREDITS!", Find<RocketCardAlbumDialog>().CollectionText.text);
		}

		// The stage map (lobby 1, with the remote config's campaign), as the player reaches it: the back key from the VIP lounge.
		private static LobbyMissionLogic Map()
		{
			GameRun.ToLobby();
			Program.Click("VIPLoungeButton");
			Assert.True(GameRun.RunUntil(() => Find<VIPLobbyLogic>() != null && Find<VIPLobbyLogic>().VIPLoungeButton == null, 30f));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			Program.Key("Escape");
			// The map counts as ready once it has its two stage cards.
			Assert.True(GameRun.RunUntil(() => Find<LobbyMissionLogic>() != null && Find<LobbyMissionLogic>().StageCards.Count == 2, 30f));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			return Find<LobbyMissionLogic>();
		}

		[Fact]
		public void TheMapsSelectedSpinMissionCountsItsSpinsAndOnCompletionPaysItsStageBackOnTheMapThenStartsTheNextStage()
		{
			// The finally block clears the mission state even when an assertion fails.
			try
			{
				Map();
				Program.Click("StageButton");
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("SelectButton"), 5f));
				Assert.Equal(2, Find<MissionSelectDialog>().GetComponentsInChildren<MissionSelectWidget>().Length);
				Program.Click("SelectButton");
				Assert.True(GameRun.RunUntil(() => Find<MissionMachineSpecificUI>() != null && Find<SimpleMachineRoot>() != null && Find<SimpleMachineRoot>().Logic != null, 30f));
				GameRun.RunUntil(() => false, 2f);
				GameRun.CloseDialogs();
				Mission mission = MissionManager.Instance.ActiveMission;
				Assert.Equal("Spin", mission.Type);
				SimpleMachineRoot root = Find<SimpleMachineRoot>();
				for (int i = 0; i < 3; i++)
				{
					Assert.True(GameRun.RunUntil(() => root.MainMachineView.CanSpin(), 20f));
					// Progress is read before each spin, so it equals the number of spins already
					// made: 0, 1 and then 2.
					Assert.Equal(i, MissionManager.Instance.GetProgress(User, mission));
					Program.Click("SpinButton");
				}
				// The third spin completes the mission: the machine shows it, pays the stage and goes back to the map.
				Assert.True(GameRun.RunUntil(() => Find<MissionMachineSpecificUI>().MissionCompletionVFX.activeSelf, 20f));
				// Credits are read while the completion effect shows, before the map pays, so the
				// stage's 5,000 is counted from this point.
				double credits = User.Credits;
				Assert.True(GameRun.RunUntil(() => Find<LobbyMissionLogic>() != null, 30f));
				Assert.True(MissionManager.Instance.IsCompleted(User, mission));
				Assert.Equal(credits + 5000, User.Credits);
				Assert.Equal(5, User.GetResource("Energy").Count);
				Assert.True(GameRun.RunUntil(() => Find<LobbyMissionLogic>().StageCards[1].CompletedState.activeSelf, 5f));
				Assert.Equal("+5,000", Find<LobbyMissionLogic>().CreditReward.text);
				// The next stage has one mission: the map starts it in its machine.
				Assert.True(GameRun.RunUntil(() => MissionManager.Instance.ActiveMission != null && Find<SimpleMachineRoot>() != null, 30f));
				// The mission started next belongs to stage 2.
				Assert.Equal(2, MissionManager.Instance.ActiveMission.Stage.ID);
			}
			finally
			{
				// The game keeps these for its process (a completed stage holds back the lobby's sale): the next test's player has neither.
				MissionManager.Instance.PauseActiveMission();
				MissionManager.Instance.LastCompletedMission = null;
				StageManager.Instance.LastCompletedStage = null;
			}
		}

		[Fact]
		public void TheHighRollerButtonOpensItsMachineOnTheAchievementsWhoseProgressFollowsTheFireOfItsSpins()
		{
			GameRun.ToLobby();
			// The daily bonus took the player to the high roller's credits: the button enters its machine.
			Program.Click("HighRollerButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<AchievementDialog>() != null, 30f));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			AchievementDialog achievements = GameRun.Active<AchievementDialog>();
			// The fire count starts at 0 for a new player.
			Assert.Equal("0", achievements.FireText.text);
			// The first group's two achievements are open, its third place and the next groups locked until it is complete.
			Assert.Equal(new[] { "achievement_task_active", "achievement_task_active", "achievement_task_locked", "achievement_task_locked" },
				achievements.Groups[0].Items.Concat(achievements.Groups[1].Items.Take(1)).Select(s => s.CurrentSprite.name));
			Program.Click("PlayButton");
			// GameLogic is looked up right after the click, then its slot's state machine is
			// awaited before spinning.
			GameLogic logic = Find<GameLogic>();
			Assert.True(GameRun.RunUntil(() => logic.MainSlot.GetStateMachine() != null, 10f));
			GameRun.CloseDialogs();
			Program.Click("SpinButton");
			// Waits until the spin has earned some fire.
			Assert.True(GameRun.RunUntil(() => User.GetResource("Fire").Count > 0, 20f));
			Program.Click("AchievementButton");
			// The dialog found earlier is the one that shows the updated fire count after the
			// button is pressed.
			Assert.Equal(User.GetResource("Fire").Count.ToString(), achievements.FireText.text);
			Program.Click("Achievement1_1");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("InfoOkayButton"), 5f));
			AchievementInfoDialog info = Find<AchievementInfoDialog>();
			// The info dialog shows the fire count against the target of 5, such as 2 / 5.
			Assert.Equal(User.GetResource("Fire").Count + " / 5", info.ProgressText.text);
			Assert.Equal("Collect 5 Fire", info.Description.text);
		}
	}
}
