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
}
}
