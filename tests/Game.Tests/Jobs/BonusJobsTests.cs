using System;
using System.Linq;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	[Collection("Engine")]
	public class BonusJobsTests
	{
		private static Engine.User User
		{
			get { return UserManager.Instance.User; }
		}

		private static T Find<T>() where T : UnityEngine.Object
		{
			return UnityEngine.Object.FindObjectOfType<T>();
		}

		// From the lobby into the machine, as the player goes: the machine's card.
		private static SimpleMachineRoot Enter(string machine)
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => Find<LobbyOrthoLogic>() != null));
			GameRun.RunUntil(() => false, 2f);
			Program.Click("Card_" + machine);
			Assert.True(GameRun.RunUntil(() => Find<SimpleMachineRoot>() != null && Find<SimpleMachineRoot>().Logic != null, 30f));
			GameRun.RunUntil(() => false, 2f);
			return Find<SimpleMachineRoot>();
		}

		// Spins the reels until the machine hands over to a bonus game.
		private static void SpinUntilBonus(SimpleMachineRoot root)
		{
			for (int i = 0; i < 40 && root.Logic.CurrentMachine == root.Logic.PrimaryMachine; i++)
			{
				Program.Click("SpinButton");
				GameRun.RunUntil(() => root.Logic.CurrentMachine != root.Logic.PrimaryMachine, 8f);
			}
			Assert.NotEqual(root.Logic.PrimaryMachine, root.Logic.CurrentMachine);
		}

		[Fact]
		public void PickNPicksTheMegaWheelWhoseSpinPaysItsSliceTimesTheBet()
		{
			SimpleMachineRoot root = Enter("PickAWheel");
			SpinUntilBonus(root);
			SimplePickNMachineView pickN = root.SecondaryMachines.Select(m => m.View).OfType<SimplePickNMachineView>().Single();
			SimpleMegaWheelMachine wheel = root.SecondaryMachines.Select(m => m.View).OfType<SimpleMegaWheelMachine>().Single();
			// The reels' Bonus scatters start Pick-N, whose selection lands on the mega wheel.
			Assert.True(GameRun.RunUntil(() => root.Logic.CurrentMachine is Engine.MegaWheelBonusMachine, 60f));
			double credits = User.Credits;
			Assert.True(GameRun.RunUntil(() => wheel.gameObject.activeInHierarchy && wheel.SpinButton.gameObject.activeInHierarchy, 60f));
			Assert.True(pickN.BonusPrefabs.Single(p => p.ResourceName == "MegaWheel").IsSelected);
			// The button takes the player's click once the wheel has come in.
			for (int i = 0; i < 10 && !wheel.WheelObj.IsWheelSpinning(); i++)
			{
				Program.Click("WheelSpinButton");
				GameRun.RunUntil(() => wheel.WheelObj.IsWheelSpinning(), 1f);
			}
			Assert.True(GameRun.RunUntil(() => root.Logic.CurrentMachine == root.Logic.PrimaryMachine && !wheel.gameObject.activeSelf, 60f));
			double won = User.Credits - credits;
			Assert.True(won > 0);
			Engine.MegaWheelConfig config = ((Engine.MegaWheelBonusMachine)wheel.Machine).Config;
			Assert.Contains(config.Payouts, p => p.BetMultiplier * User.BetAmount == won);
			Assert.Equal(Util.CreditFormat(won, false, false, Util.DecimalFormat.NoDecimals), wheel.WinText.text);
		}

		[Fact]
		public void ThePreFreeSpinWheelTurnsOncePerTriggerAndPaysEachSliceOnce()
		{
			SimpleMachineRoot root = Enter("PrizeWheel");
			SpinUntilBonus(root);
			PreFSWheelMachine wheel = (PreFSWheelMachine)root.SecondaryMachines.Single().View;
			Assert.IsType<Engine.SimpleMemoryWheelBonusMachine>(root.Logic.CurrentMachine);
			double credits = User.Credits;
			Assert.True(GameRun.RunUntil(() => wheel.gameObject.activeSelf, 30f));
			Assert.True(GameRun.RunUntil(() => root.Logic.CurrentMachine == root.Logic.PrimaryMachine && !wheel.gameObject.activeSelf, 60f));
			// Two turns (the trigger's count), two different slices: the memory wheel eliminates what it has paid.
			double[] pays = wheel.Config.Payouts.Select(p => p.BetMultiplier * User.BetAmount).ToArray();
			double won = User.Credits - credits;
			Assert.Contains(won, from a in Enumerable.Range(0, pays.Length) from b in Enumerable.Range(0, pays.Length) where a < b select pays[a] + pays[b]);
			Assert.Equal(0, User.GetResource("PreFSWheel").Count);
		}
	}
}
