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

		private static bool Shown(string name)
		{
			return Object.FindObjectsOfType<tk2dUIItem>().Any(i => i.gameObject.name == name && i.gameObject.activeInHierarchy);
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
			Assert.True(GameRun.RunUntil(() => Shown("CollectButton"), 30f));
			Program.Click("CollectButton");
			GameRun.RunUntil(() => false, 1f);
			return Find<LobbyOrthoLogic>();
		}

		[Fact]
		public void TheFirstDaysStreakDialogGrantsItsTotalOnCollect()
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => Shown("CollectButton"), 40f));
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
			Assert.True(GameRun.RunUntil(() => Shown("GrantOpenButton"), 20f));
			Program.Click("GrantOpenButton");
			RocketCardGrantDialog grant = Find<RocketCardGrantDialog>();
			Assert.Equal(new[] { "Blue Rocket", "Gold Rocket", "Red Rocket" }, new[] { grant.RocketCard1, grant.RocketCard2, grant.RocketCard3 }.Select(c => c.Title.text).OrderBy(t => t));
			Program.Click("GrantAlbumButton");
			// The collection's bonus, then the album's, each counted up, then the album at the collection.
			foreach (string bonus in new[] { "+100,000", "+500,000" })
			{
				Assert.True(GameRun.RunUntil(() => Shown("CompleteCloseButton") && Find<RocketCardCompletionDialog>().CreditsText.text == bonus, 10f));
				Program.Click("CompleteCloseButton");
			}
			Assert.True(GameRun.RunUntil(() => Shown("AlbumCompletedTag"), 5f));
			Assert.StartsWith("Complete this set to earn 100,000 BONUS CREDITS!", Find<RocketCardAlbumDialog>().CollectionText.text);
		}
	}
}
