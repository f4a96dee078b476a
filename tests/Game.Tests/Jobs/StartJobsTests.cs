using System.Linq;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	// The start and lobby jobs run as a player runs them through the host: loading, the saved player, the lobby's cards, the menu.
	[Collection("Engine")]
	public class StartJobsTests
	{
		// A start is a new process: the game's state machine (a plain static) begins empty, as it does on a device.
		static void Start(bool newPlayer = true)
		{
			typeof(GameStateMachine).GetField("s_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			GameRun.Start(newPlayer);
		}

		static LobbyCard OpenLobby(bool newPlayer = true)
		{
			Start(newPlayer);
			Assert.True(GameRun.RunUntil(() => Object.FindObjectsOfType<LobbyCard>().Any(c => c.Bundle != null)));
			EngineLoop.RunFor(1f);
			if (Object.FindObjectOfType<DailyBonusDialog>() != null)
			{
				Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<DailyBonusDialog>().CollectButton.gameObject.activeInHierarchy, 20f));
				Program.Click("CollectButton");
				EngineLoop.RunFor(3f);
			}
			return Object.FindObjectsOfType<LobbyCard>().First(c => c.Bundle != null && c.Bundle.Name == "Classic7s");
		}

		[Fact]
		public void TheLoadingBarFillsAndTheLobbyShowsTheMachineCardOfItsLayout()
		{
			LobbyCard card = OpenLobby();
			Assert.Equal(1f, Object.FindObjectOfType<PreLobbyLogic>().ProgressBar.Value);
			Assert.Equal("Classic 7s", card.DescriptionText.text);
			Assert.Equal("1", card.LevelText.text);
		}

		[Fact]
		public void ANewPlayerStartsWithTheStartingCreditsAndTheCollectedDailyBonusComesBackAtTheNextStart()
		{
			Start();
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<DailyBonusDialog>() != null));
			Assert.Equal(PlatformConstants.StartingCredits, UserManager.Instance.User.Credits);
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<DailyBonusDialog>().CollectButton.gameObject.activeInHierarchy, 20f));
			Program.Click("CollectButton");
			double credits = UserManager.Instance.User.Credits;
			Assert.True(credits > PlatformConstants.StartingCredits);
			UserManager.Instance.Save(true);
			EngineLoop.RunFor(2f);
			OpenLobby(false);
			Assert.Equal(credits, UserManager.Instance.User.Credits);
			Assert.Null(Object.FindObjectOfType<DailyBonusDialog>());
		}

		[Fact]
		public void AnUnlockedCardLoadsItsMachine()
		{
			OpenLobby();
			Program.Click("Card_Classic7s");
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<SimpleMachineRoot>() != null));
			Assert.Null(Object.FindObjectOfType<LobbyOrthoLogic>());
		}

		[Fact]
		public void ACardAboveThePlayersLevelIsLockedAndItsClickLoadsNothing()
		{
			LobbyCard card = OpenLobby();
			card.Populate(card.Bundle, new Engine.LobbyItem { Name = "Classic7s", Level = 50, Filters = { "All" } });
			Assert.True(card.CanShowLock());
			Assert.Equal("50", card.LevelText.text);
			bool loaded = false;
			card.OnClick = b => loaded = true;
			Program.Click(card.gameObject.name);
			EngineLoop.RunFor(1f);
			Assert.False(loaded);
		}
	}
}
