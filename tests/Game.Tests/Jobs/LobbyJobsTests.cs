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
		public void TheMenuMutesTheGameOpensSupportAndOnceClosedTheLobbysCardsStillPlay()
		{
			GameRun.ToLobby();
			GameRun.CloseDialogs();
			// The lobby shows the small menu button beside the piggy bank when that experiment is on.
			Program.Click(Object.FindObjectOfType<LobbyOrthoLogic>().MenuButtonSM.gameObject.activeSelf ? "MenuButtonSM" : "MenuButton");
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
			Program.Click("Card_Classic7s");
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<SimpleMachineRoot>() != null));
		}
	}
}
