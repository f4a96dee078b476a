using System.Linq;
using Engine;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	[Collection("Engine")]
	public class SpinJobsTests
	{
		// From the start: the lobby, the machine's card, the machine scene with its UI.
		static SimpleMachineRoot OpenMachine(string machine)
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => Object.FindObjectsOfType<LobbyCard>().Any(c => c.name == "Card_" + machine)));
			Program.Click("Card_" + machine);
			SimpleMachineRoot root = null;
			Assert.True(GameRun.RunUntil(() => (root = Object.FindObjectOfType<SimpleMachineRoot>()) != null && root.Logic != null && root.UI.CurrentSlotMachineUI != null));
			GameRun.RunUntil(() => false, 2f);
			return root;
		}

		static bool Idle(SimpleMachineRoot root)
		{
			return !root.MainMachineView.Reels.Any(r => r.IsSpinning) && !root.MainMachineView.IsBlockingUIActions();
		}

		// One spin through the spin button: the spin the machine computed, and the credits it left (with the grants of the
		// levels its XP passed).
		static Spin SpinOnce(SimpleMachineRoot root)
		{
			User user = UserManager.Instance.User;
			double before = user.Credits;
			int level = user.Level.LevelNum;
			Program.Click("SpinButton");
			Spin spin = root.LastSpinResult.Spin;
			Assert.True(GameRun.RunUntil(() => Idle(root), 60f));
			double grants = GameConfig.Instance.Levels.Where(l => l.LevelNum > level && l.LevelNum <= user.Level.LevelNum).Sum(l => l.CreditGrant);
			Assert.Equal(before - spin.BetAmount + spin.GetCreditsAwarded() + grants, user.Credits);
			return spin;
		}

		[Fact]
		public void ACardOpensItsMachineWhoseSpinPaysItsWinIntoTheCreditsAndTheBackButtonReturnsToTheLobby()
		{
			SimpleMachineRoot root = OpenMachine("Classic7s");
			SpinOnce(root);
			Spin spin = SpinOnce(root);
			for (int reel = 0; reel < root.MainMachineView.Reels.Count; reel++)
			{
				for (int row = 0; row < 3; row++)
				{
					Assert.Equal(spin.Result.MachineSymbols[reel][row].Name, root.MainMachineView.Reels[reel].GetSymbolAtIndex(row).SymbolName);
				}
			}
			string credits = UserManager.Instance.User.Credits.ToString("N0");
			Assert.True(GameRun.RunUntil(() => root.UI.CurrentSlotMachineUI.CreditDisplay.text == credits));
			Program.Click("BackButton");
			Assert.True(GameRun.RunUntil(() => Object.FindObjectOfType<LobbyOrthoLogic>() != null && Object.FindObjectOfType<SimpleMachineRoot>() == null));
		}
	}
}
