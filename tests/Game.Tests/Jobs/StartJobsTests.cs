using System;
using System.IO;
using System.Linq;
using Facebook.Unity;
using Game.Tests.Start;
using UnityEngine;
using Object = UnityEngine.Object;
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
			// Without this the state machine of the previous test's run would carry into this
			// start.
			typeof(GameStateMachine).GetField("s_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			GameRun.Start(newPlayer);
		}

		static LobbyCard OpenLobby(bool newPlayer = true)
		{
			Start(newPlayer);
			// A card without a bundle cannot be matched by name below, so wait for one that has
			// it.
			Assert.True(GameRun.RunUntil(() => Object.FindObjectsOfType<LobbyCard>().Any(c => c.Bundle != null)));
			EngineLoop.RunFor(1f);
			// Only a player with a bonus to collect gets this dialog; after a collect, the next
			// start shows none, as the bonus test checks.
			if (Object.FindObjectOfType<DailyBonusDialog>() != null)
			{
				// The collect button turns active some time after the dialog opens; allow up to 20
				// seconds.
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
		public void ANewPlayerStartsWithTheStartingCreditsAndTheCollectedBonusesComeBackAfterQuitAtTheNextStart()
		{
			Start();
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<DailyBonusDialog>() != null));
			Assert.Equal(PlatformConstants.StartingCredits, UserManager.Instance.User.Credits);
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<DailyBonusDialog>().CollectButton.gameObject.activeInHierarchy, 20f));
			Program.Click("CollectButton");
			GameRun.CloseDialogs();
			Program.Click("DailyBonusButton");
			double credits = UserManager.Instance.User.Credits;
			Assert.True(credits > PlatformConstants.StartingCredits);
			// Quit then end, as closing the app does; the next OpenLobby(false) is a returning
			// player loading that save.
			Program.Run("quit");
			Program.End();
			OpenLobby(false);
			Assert.Equal(credits, UserManager.Instance.User.Credits);
			Assert.Null(Object.FindObjectOfType<DailyBonusDialog>());
			// The bonus text reads 59:50 to 59:59 just after the restart.
			Assert.Matches("^59:5[0-9]$", GameObject.Find("DailyBonusText").GetComponent<tk2dTextMesh>().text);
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
			// Level 50 is above the new player's level 1 shown on the card, so the card gets a
			// lock.
			card.Populate(card.Bundle, new Engine.LobbyItem { Name = "Classic7s", Level = 50, Filters = { "All" } });
			Assert.True(card.CanShowLock());
			Assert.Equal("50", card.LevelText.text);
			bool loaded = false;
			// Replaces the card's load handler, so a click that would load sets the flag.
			card.OnClick = b => loaded = true;
			Program.Click(card.gameObject.name);
			EngineLoop.RunFor(1f);
			Assert.False(loaded);
		}

		// Remote files: the lobby finds a newer bundle config on the server stand-in, keeps it in the save folder and its label
		// tells it came from the web; the next start loads the kept one.
		[Fact]
		public void TheLobbyDownloadsANewerBundleConfigThatTheNextStartLoadsFromDisk()
		{
			OpenLobby();
			GUIText tracker = null;
			Assert.True(GameRun.RunUntil(() => (tracker = GameObject.Find("BundleTracker").GetComponent<GUIText>()).text.Contains("Web")));
			Assert.Equal("Using Bundle Web version 2", tracker.text);
			Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, PreLobbyLogic.DISK_BUNDLE_BYTES_NAME)));
			Program.Run("quit");
			Program.End();

			OpenLobby(false);
			EngineLoop.RunFor(1f);
			Assert.Equal("Using Bundle Disk version 2", GameObject.Find("BundleTracker").GetComponent<GUIText>().text);
			Assert.Equal(2, UserManager.Instance.User.LastBundleConfig.ConfigVersion);
		}

		// A Facebook player's save on the server (TalvirioPersistence, as the lobby's Facebook connect adds it): the XP of a spin
		// goes to the server stand-in, and another device (a new player) that connects the same Facebook user gets it back.
		[Fact]
		public void AFacebookPlayersXpIsSavedOnTheServerAndComesBackOnAnotherDevice()
		{
			// A fresh id per run makes the Facebook user new to the server each time; the variable
			// points the login at this file.
			string file = Path.Combine(Path.GetTempPath(), "fb-" + Guid.NewGuid().ToString("N") + ".json");
			File.WriteAllText(file, "{ \"id\": \"" + Guid.NewGuid().ToString("N") + "\", \"name\": \"Pat Player\" }");
			Environment.SetEnvironmentVariable("GAME_FB_USER", file);
			try
			{
				UserManager.Instance.AddPersistence(Connect());
				Program.Click("Card_Classic7s");
				SimpleMachineRoot root = null;
				Assert.True(GameRun.RunUntil(() => (root = Object.FindObjectOfType<SimpleMachineRoot>()) != null && root.UI.CurrentSlotMachineUI != null));
				// The condition is never true, so this just runs two seconds and its result is
				// ignored.
				GameRun.RunUntil(() => false, 2f);
				GameRun.CloseDialogs();
				Program.Click("SpinButton");
				Assert.True(GameRun.RunUntil(() => !root.MainMachineView.Reels.Any(r => r.IsSpinning), 60f));
				double exp = UserManager.Instance.User.Exp;
				Assert.True(exp > 0);
				// Gives the spin's save time to reach the server before the second device
				// connects.
				EngineLoop.RunFor(2f);

				// Resets persistence and opens the lobby as a new player, as another device would.
				Connect();
				Assert.Equal(exp, UserManager.Instance.User.Exp);
			}
			finally
			{
				// Put back the statics this test changed, since later tests in the collection
				// share them.
				Environment.SetEnvironmentVariable("GAME_FB_USER", null);
				UserManager.Persistence = PlatformConstants.Persistence;
				typeof(AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
				File.Delete(file);
			}
		}

		// A new player (a new process: its persistence and Facebook user not yet set) connects Facebook in the lobby: the
		// server's user for it, loaded or created (TalvirioPersistence).
		static IPersistence Connect()
		{
			UserManager.Persistence = PlatformConstants.Persistence;
			OpenLobby();
			// Drop the manager singleton so the login runs on a fresh one, as in a new process.
			typeof(FacebookManager).GetField("mInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			FB.LogInWithReadPermissions();
			IPersistence remote = null;
			TalvirioPersistence.GetOrCreateFacebookUser((p, u) => remote = p, () => { });
			Assert.True(GameRun.RunUntil(() => remote != null));
			return remote;
		}
	}
}
