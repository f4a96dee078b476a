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
			Assert.True(GameRun.RunUntil(() => banner.transform.localPosition.x == 0f && banner.transform.parent.localPosition.x == 0f));
			GameRun.CloseDialogs();
			Program.Click("CarouselBanner");
			MachineLockDialog dialog = null;
			Assert.True(GameRun.RunUntil(() => (dialog = Object.FindObjectOfType<MachineLockDialog>()) != null, 5f));
			Assert.Equal("Symbol Call-Out unlocks at Level 2", dialog.BodyText.text);
			Program.Click("LockOkButton");
			GameRun.RunUntil(() => false, 3f);
			Assert.Null(Object.FindObjectOfType<MachineLockDialog>());
			Assert.Null(Object.FindObjectOfType<SimpleMachineRoot>());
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
			Assert.False(menu.HelpButton.gameObject.activeSelf);
			Program.Click("MuteAll");
			Assert.True(UserManager.Instance.User.MuteAll);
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
			// The next page shows the last columns' cards; at the end of the cards it stays put; the previous page comes back.
			Program.Click("NextPageButton");
			GameRun.RunUntil(() => false, 1f);
			Assert.True(GameRun.Shown("Card_Pyramid") && !GameRun.Shown("Card_Classic7s"));
			float last = lobby.PageContainer.position.x;
			Program.Click("NextPageButton");
			GameRun.RunUntil(() => false, 1f);
			Assert.Equal(last, lobby.PageContainer.position.x);
			Program.Click("PrevPageButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("Card_Classic7s"), 2f));
			Program.Click("Card_Classic7s");
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<SimpleMachineRoot>() != null));
		}
	}
}
