using System.Linq;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	[Collection("Engine")]
	public class ProgressionJobsTests
	{
		private static Engine.User User
		{
			get { return UserManager.Instance.User; }
		}

		private static T Find<T>() where T : UnityEngine.Object
		{
			return Object.FindObjectOfType<T>();
		}

		private static string DataFile([System.Runtime.CompilerServices.CallerFilePath] string here = "")
		{
			return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(here), "Data", "CrossVersionChallengesConfig.txt");
		}

		// A new player in the lobby, the first day's streak dialog collected.
		private static LobbyOrthoLogic Lobby(bool challenges = false)
		{
			GameRun.Start();
			if (challenges)
			{
				// The challenges' config as the game would ship it (Resources/CrossVersionChallengesConfig).
				EngineLoop.RegisterResource("CrossVersionChallengesConfig", new TextAsset(System.IO.File.ReadAllBytes(DataFile())));
			}
			Assert.True(GameRun.RunUntil(() => Find<LobbyOrthoLogic>() != null));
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
			Assert.Equal(credits + PlatformConstants.GetConfig<DailyBonusConfig>().StreakMultiplier, User.Credits);
			Assert.Equal(1, User.GetResource("ConsecutiveDailyBonus").Count);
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
			Assert.Equal(credits + User.Level.DailyBonus, User.Credits);
			Assert.False(lobby.CanCollectDailyBonus());
			GameRun.RunUntil(() => false, 1.5f);
			Assert.StartsWith("59:", lobby.DailyBonusText.text);
			// Clicked again before the hour is up: nothing more.
			Program.Click("DailyBonusButton");
			Assert.Equal(credits + User.Level.DailyBonus, User.Credits);
		}

		[Fact]
		public void TheShippedSpinChallengeIsActiveAndItsButtonOpensItsDialog()
		{
			LobbyOrthoLogic lobby = Lobby(true);
			Assert.Equal("Spin25", ChallengeManager.Instance.ActiveChallenge.Key);
			Assert.True(lobby.ChallengeButton.gameObject.activeInHierarchy);
			Program.Click("ChallengeButton");
			// The dialogs that the lobby queued before it are closed as the player would.
			Assert.True(GameRun.RunUntil(() =>
			{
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
			Lobby(true);
			Program.Click("Card_Classic7s");
			Assert.True(GameRun.RunUntil(() => Find<SimpleMachineRoot>() != null && Find<SimpleMachineRoot>().Logic != null, 30f));
			Assert.True(GameRun.RunUntil(() => Find<TimedChallengeDialog>() != null && Find<TimedChallengeDialog>().gameObject.activeInHierarchy, 10f));
			Assert.Equal("0 / 25", Find<TimedChallengeDialog>().ProgressText.text);
			Find<TimedChallengeDialog>().Close();
			GameRun.RunUntil(() => false, 1f);
			for (int i = 0; i < 3; i++)
			{
				Program.Click("SpinButton");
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
				FeatureActionResult before = root.LastSpinResult;
				Program.Click("SpinButton");
				Assert.NotSame(before, root.LastSpinResult);
				best = System.Math.Max(best, root.LastSpinResult.Spin.GetCreditsAwarded());
			}
			Assert.True(GameRun.RunUntil(() => root.MainMachineView.CanSpin(), 20f));
			Assert.Equal(best, UserManager.Instance.GetHighestWinForMachine("Classic7s"));
			MachineMasteryUIWidget widget = Find<MachineMasteryUIWidget>();
			Assert.Equal("Bronze", widget.LevelName.text);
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
			Assert.Equal(new[] { "Blue Rocket", "Gold Rocket", "Red Rocket" }, new[] { grant.RocketCard1, grant.RocketCard2, grant.RocketCard3 }.Select(c => c.Title.text).OrderBy(t => t));
			Program.Click("GrantAlbumButton");
			// The collection's bonus, then the album's, each counted up, then the album at the collection.
			foreach (string bonus in new[] { "+100,000", "+500,000" })
			{
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("CompleteCloseButton") && Find<RocketCardCompletionDialog>().CreditsText.text == bonus, 10f));
				Program.Click("CompleteCloseButton");
			}
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("AlbumCompletedTag"), 5f));
			Assert.StartsWith("Complete this set to earn 100,000 BONUS CREDITS!", Find<RocketCardAlbumDialog>().CollectionText.text);
		}

		// The mission app's campaign (the "Campaign" of its remote config): a spin mission on Classic7s, then a stage to come.
		const string Campaign = @"[
			{ ""ID"": 1, ""Title"": ""First Flight"", ""Description"": ""Spin 3 times"", ""Type"": ""Basic"", ""PathData"": [ { ""Coords"": [ 10, 5 ], ""IsCard"": true } ],
			  ""Rewards"": [ { ""Name"": ""Credits"", ""Count"": 5000 }, { ""Name"": ""Energy"", ""Count"": 5 } ], ""Missions"": [ { ""Type"": ""Spin"", ""Machine"": ""Classic7s"", ""Goal"": 3 } ] },
			{ ""ID"": 2, ""Title"": ""Big Win"", ""Description"": ""Win 1,000"", ""Type"": ""Hard"", ""PathData"": [ { ""Coords"": [ 30, 5 ], ""IsCard"": true } ],
			  ""Missions"": [ { ""Type"": ""WinCredits"", ""Machine"": ""Classic7s"", ""Goal"": 1000 } ] } ]";

		[Fact]
		public void ASpinMissionCountsItsMachinesSpinsUpToItsGoalAndItsCompletionCompletesTheStage()
		{
			GameRun.ToLobby();
			StageManager.Instance.SetStages(Stage.ParseStages((System.Collections.Generic.List<object>)MiniJSON.Json.Deserialize(Campaign)));
			Stage first = StageManager.Instance.GetActiveStage();
			Mission mission = first.GetEligibleMissions().Single();
			// As the mission lobby starts the stage's mission before it loads the mission's machine.
			MissionManager.Instance.StartMission(mission);
			try
			{
				Program.Click("Card_Classic7s");
				Assert.True(GameRun.RunUntil(() => Find<SimpleMachineRoot>() != null && Find<SimpleMachineRoot>().Logic != null, 30f));
				GameRun.RunUntil(() => false, 2f);
				GameRun.CloseDialogs();
				for (int i = 0; i < 4; i++)
				{
					Assert.True(GameRun.RunUntil(() => Find<SimpleMachineRoot>().MainMachineView.CanSpin(), 20f));
					Assert.Equal(i < 3, !MissionManager.Instance.IsReadyToComplete(User, mission));
					Program.Click("SpinButton");
				}
				// The fourth spin counts no further than the goal.
				Assert.Equal(3, MissionManager.Instance.GetProgress(User, mission));
				Assert.Equal(4, MissionManager.Instance.GetMissionData(User, mission).SpinsCompleted);
				double credits = User.Credits;
				MissionManager.Instance.CompleteActiveMission();
				Assert.True(MissionManager.Instance.IsCompleted(User, mission));
				Assert.Equal(Stage.StageState.Completed, StageManager.Instance.GetCurrentState(first));
				Assert.Equal(2, StageManager.Instance.GetActiveStage().ID);
				Assert.Equal(credits + 5000, User.Credits);
				Assert.Equal(5, User.GetResource("Energy").Count);
			}
			finally
			{
				// The game keeps these for its process (a completed stage holds back the lobby's sale): the next test's player
				// has neither.
				MissionManager.Instance.PauseActiveMission();
				StageManager.Instance.LastCompletedStage = null;
			}
		}
	
		// A campaign whose first stage offers two missions, then two machine unlocks, the first won by the first stage.
		const string MapCampaign = @"[
			{ ""ID"": 1, ""Title"": ""First Flight"", ""Description"": ""Pick a mission"", ""Type"": ""Basic"", ""PathData"": [ { ""Coords"": [ 10, 5 ], ""IsCard"": true } ],
			  ""Rewards"": [ { ""Name"": ""Credits"", ""Count"": 5000 } ],
			  ""Missions"": [ { ""Type"": ""Spin"", ""Machine"": ""Classic7s"", ""Goal"": 3 }, { ""Type"": ""Spin"", ""Machine"": ""FreeSpins7s"", ""Goal"": 5 } ] },
			{ ""ID"": 2, ""Title"": ""Unlock"", ""Description"": ""Free Spins 7s"", ""Type"": ""MachineUnlock"", ""PathData"": [ { ""Coords"": [ 20, 5 ] }, { ""Coords"": [ 30, 5 ], ""IsCard"": true } ],
			  ""Missions"": [ { ""Type"": ""Spin"", ""Machine"": ""FreeSpins7s"", ""Goal"": 3 } ] },
			{ ""ID"": 3, ""Title"": ""Unlock"", ""Description"": ""Respin 7s"", ""Type"": ""MachineUnlock"", ""PathData"": [ { ""Coords"": [ 45, 5 ], ""IsCard"": true } ],
			  ""Missions"": [ { ""Type"": ""Spin"", ""Machine"": ""Respin7s"", ""Goal"": 3 } ] } ]";

		// The mission app's stage map (the lobby LobbyLoader loads for lobby 1, which has no lobby config of its own).
		private static LobbyMissionLogic Map()
		{
			GameRun.ToLobby();
			StageManager.Instance.SetStages(Stage.ParseStages((System.Collections.Generic.List<object>)MiniJSON.Json.Deserialize(MapCampaign)));
			User.CurrentLobby = 1;
			Application.LoadLevel("LobbyLoader");
			Assert.True(GameRun.RunUntil(() => Find<LobbyMissionLogic>() != null && Find<LobbyMissionLogic>().StageCards.Count == 3));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			return Find<LobbyMissionLogic>();
		}

		// Machines load from the map as from the lobby.
		private static SimpleMachineRoot Machine(string name)
		{
			Assert.True(GameRun.RunUntil(() => Find<SimpleMachineRoot>() != null && Find<SimpleMachineRoot>().Logic != null, 30f));
			Assert.Equal(name, Find<LoadTarget>().MachineName);
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			return Find<SimpleMachineRoot>();
		}

		// The campaign and the mission are kept for the game's process: the next test's player has neither.
		private static void EndCampaign()
		{
			MissionManager.Instance.PauseActiveMission();
			MissionManager.Instance.LastCompletedMission = null;
			StageManager.Instance.LastCompletedStage = null;
			StageManager.Instance.SetStages(new System.Collections.Generic.List<Stage>());
		}

		[Fact]
		public void TheMapsMissionSelectStartsTheChosenMissionInItsMachineAndFreePlayShowsLockedMachinesLocked()
		{
			try
			{
				Map();
				Stage first = StageManager.Instance.Stages[0];
				Assert.Equal(Stage.StageState.Active, StageManager.Instance.GetCurrentState(first));
				Program.Click("StageButton");
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("SelectButton"), 5f));
				MissionSelectDialog select = Find<MissionSelectDialog>();
				Assert.Equal("Pick a mission", select.Description.text);
				Assert.Equal("+5,000", select.CreditReward.text);
				Assert.Equal(2, select.GetComponentsInChildren<MissionSelectWidget>().Length);
				Program.Click("SelectButton");
				SimpleMachineRoot root = Machine("Classic7s");
				Assert.Same(first.Missions[0], MissionManager.Instance.ActiveMission);
				Assert.True(GameRun.RunUntil(() => root.MainMachineView.CanSpin(), 20f));
				Program.Click("SpinButton");
				Assert.Equal(1, MissionManager.Instance.GetProgress(User, first.Missions[0]));
				Assert.True(GameRun.RunUntil(() => root.MainMachineView.CanSpin(), 20f));
				Program.Click("BackButton");
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("FreePlayButton"), 30f));
				GameRun.CloseDialogs();
				// Free play pauses the mission and offers the machines that the stages unlock: neither reached yet, so locked.
				Program.Click("FreePlayButton");
				Assert.True(GameRun.RunUntil(() => Find<MissionFreePlayDialog>() != null, 5f));
				Assert.Null(MissionManager.Instance.ActiveMission);
				MissionSelectWidget[] machines = Find<MissionFreePlayDialog>().GetComponentsInChildren<MissionSelectWidget>();
				Assert.Equal(new[] { "FreeSpins7s_Framed", "Respin7s_Framed" }, machines.Select(w => w.MachineImage.CurrentSprite.name));
				Assert.All(machines, w => Assert.True(w.LockIcon.gameObject.activeSelf));
				Assert.False(GameRun.Shown("SelectButton"));
			}
			finally
			{
				EndCampaign();
			}
		}
	
		[Fact]
		public void BackOnTheMapACompletedStageShowsItsRewardsOpensTheNextStageLoadsItsOnlyMissionAndFreePlaysItsMachine()
		{
			try
			{
				LobbyMissionLogic map = Map();
				Stage first = StageManager.Instance.Stages[0], next = StageManager.Instance.Stages[1];
				Assert.Equal(new[] { true, false, false }, map.StageCards.Values.Select(c => c.ActiveState.activeSelf));
				Program.Click("StageButton");
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("SelectButton"), 5f));
				Program.Click("SelectButton");
				SimpleMachineRoot root = Machine("Classic7s");
				for (int i = 0; i < 3; i++)
				{
					Assert.True(GameRun.RunUntil(() => root.MainMachineView.CanSpin(), 20f));
					Program.Click("SpinButton");
				}
				Assert.True(GameRun.RunUntil(() => root.MainMachineView.CanSpin(), 20f));
				// As the mission machine's completion operation completes it (this app's machines have no mission UI to run it).
				double credits = User.Credits;
				MissionManager.Instance.CompleteActiveMission();
				Assert.Equal(credits + 5000, User.Credits);
				Program.Click("BackButton");
				Assert.True(GameRun.RunUntil(() => Find<LobbyMissionLogic>() != null && Find<LobbyMissionLogic>().StageCards.Count == 3, 30f));
				map = Find<LobbyMissionLogic>();
				Assert.True(GameRun.RunUntil(() => map.StageCards[1].CompletedState.activeSelf, 5f));
				Assert.Equal("+5,000", map.CreditReward.text);
				Assert.True(GameRun.RunUntil(() => map.StageCards[2].ActiveState.activeSelf, 10f));
				Assert.False(map.StageCards[3].ActiveState.activeSelf);
				// The next stage has one mission: the map starts it and loads its machine.
				Machine("FreeSpins7s");
				Assert.Same(next.Missions[0], MissionManager.Instance.ActiveMission);
				Assert.Equal(Stage.StageState.Completed, StageManager.Instance.GetCurrentState(first));
				// Free play now offers the machine of the stage reached, without a mission.
				Program.Click("BackButton");
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("FreePlayButton"), 30f));
				GameRun.CloseDialogs();
				Program.Click("FreePlayButton");
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("SelectButton"), 5f));
				Program.Click("SelectButton");
				Machine("FreeSpins7s");
				Assert.Null(MissionManager.Instance.ActiveMission);
			}
			finally
			{
				EndCampaign();
			}
		}
	
		[Fact]
		public void AHighRollerMachineShowsTheAchievementsOfTheOpenGroupWithTheirProgress()
		{
			GameRun.ToLobby();
			// A high-roller room of the bundle config (the shipped one has none): its machine opens on the achievements.
			User.LastBundleConfig.HighRollerConfigs.Add(new Engine.HighRollerConfig { Id = "TripleWheel" });
			User.SetResource("Fire", 3);
			Program.Click("LobbyTab_Classic");
			GameRun.RunUntil(() => false, 1f);
			LobbyOrthoLogic lobby = Find<LobbyOrthoLogic>();
			for (int i = 0; i < 10 && !GameRun.Shown("Card_TripleWheel"); i++)
			{
				lobby.PageContainer.localPosition -= new Vector3(lobby.LobbyPagePrefab.SingleCardWidth, 0f, 0f);
				GameRun.RunUntil(() => false, 0.5f);
			}
			Program.Click("Card_TripleWheel");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<AchievementDialog>() != null, 30f));
			GameRun.RunUntil(() => false, 2f);
			GameRun.CloseDialogs();
			AchievementDialog achievements = GameRun.Active<AchievementDialog>();
			Assert.Equal("3", achievements.FireText.text);
			// The first group's two achievements are open, its third place and the next groups locked until it is complete.
			Assert.Equal(new[] { "achievement_task_active", "achievement_task_active", "achievement_task_locked", "achievement_task_locked" },
				achievements.Groups[0].Items.Concat(achievements.Groups[1].Items.Take(1)).Select(s => s.CurrentSprite.name));
			Assert.Equal("Spark", achievements.Groups[0].Items[0].GetComponentInChildren<tk2dTextMesh>().text);
			Program.Click("Achievement1_1");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("InfoOkayButton"), 5f));
			AchievementInfoDialog info = Find<AchievementInfoDialog>();
			Assert.Equal("3 / 5", info.ProgressText.text);
			Assert.Equal("Collect 5 Fire", info.Description.text);
			Program.Click("InfoOkayButton");
			Program.Click("PlayButton");
			Assert.Null(GameRun.Active<AchievementDialog>());
		}
	}
}
