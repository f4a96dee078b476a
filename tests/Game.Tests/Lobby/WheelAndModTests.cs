/*
 * Checks the lobby reward wheels and the user mod loader directly on Engine.User objects. Each
 * wheel test builds a player at level two through the shared GameConfig.Instance. Stored spins
 * live as a user resource under LobbyWheelMachine.SpinAmountKey, and the tests expect each spin to
 * draw on them. The mod test feeds mod JSON through a MemoryStream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Engine;
using Engine.Machine;
using Xunit;

namespace Game.Tests.Lobby
{
	[Collection("Engine")]
	public class WheelAndModTests
	{
		/// <summary>
		/// Credit payouts per level, one entry per level in order. The tests expect the second
		/// entry to be used at level two, so Small pays 200.
		/// </summary>
		private static readonly List<WheelRewardPayout> Payouts = new List<WheelRewardPayout>
		{
			new WheelRewardPayout { Payouts = { ["Small"] = 100, ["Big"] = 1000 } },
			new WheelRewardPayout { Payouts = { ["Small"] = 200, ["Big"] = 2000 } },
		};

		/// <summary>
		/// With level two needing 100 XP, 150 XP places this player at level two.
		/// GameConfig.Instance is global, so this replaces whatever config another test left.
		/// </summary>
		private static Engine.User PlayerAtLevelTwo()
		{
			var config = new GameConfig();
			config.LevelVariants.Add(new List<Level> { new Level { LevelNum = 1, RequiredExp = 0 }, new Level { LevelNum = 2, RequiredExp = 100 } });
			GameConfig.Instance = config;
			return new Engine.User { Credits = 0, Exp = 150 };
		}

		[Fact]
		public void WheelPaysTheDrawnSliceAtThePlayersLevel()
		{
			var user = PlayerAtLevelTwo();
			user.GetResource(LobbyWheelMachine.SpinAmountKey).Count = 1;
			// Big has weight 0, so Small is drawn whatever the seed.
			var rewards = new List<WheelReward> { new WheelReward { RewardType = "Small", Weight = 1 }, new WheelReward { RewardType = "Big", Weight = 0 } };

			LobbyWheelResult result = new LobbyWheelMachine(rewards, Payouts, new Random(1), user).Spin();

			Assert.Equal("Small", result.WheelReward.RewardType);
			Assert.Equal(200, result.CreditGain);
			Assert.Equal(200, user.Credits);
		}

		[Fact]
		public void WheelDrawsSlicesInProportionToTheirWeights()
		{
			var user = PlayerAtLevelTwo();
			user.GetResource(LobbyWheelMachine.SpinAmountKey).Count = 4000;
			var rewards = new List<WheelReward> { new WheelReward { RewardType = "Small", Weight = 3 }, new WheelReward { RewardType = "Big", Weight = 1 } };
			var wheel = new LobbyWheelMachine(rewards, Payouts, new Random(7), user);

			// Weights 3 and 1 give Big a quarter of the draws, about 1000 of 4000. The 900–1100
			// band allows for the fixed seed's spread.
			int big = Enumerable.Range(0, 4000).Count(i => wheel.Spin().WheelReward.RewardType == "Big");

			Assert.InRange(big, 900, 1100);
			// All 4000 stored spins have been used by the 4000 draws.
			Assert.False(wheel.CanSpin());
		}

		[Fact]
		public void DailyWheelSpinsOncePerCooldownAndThenOnTheStoredSpins()
		{
			var user = PlayerAtLevelTwo();
			// The last collection lies one minute beyond the daily cooldown, so the free daily
			// spin is available.
			user.LastCollection = DateTime.Now - TimeSpan.FromMinutes(user.DailyBonusMinuteDuration + 1);
			user.GetResource(LobbyWheelMachine.SpinAmountKey).Count = 1;
			var wheel = new LobbyDailyBonusWheelMachine(new List<WheelReward> { new WheelReward { RewardType = "Small", Weight = 1 } }, Payouts, null, user);

			Assert.NotNull(wheel.Spin());
			// The first spin is the free daily one, so the stored count is still 1.
			Assert.Equal(1, user.GetResource(LobbyWheelMachine.SpinAmountKey).Count);
			Assert.NotNull(wheel.Spin());
			Assert.False(wheel.CanSpin());
			// With no daily spin and no stored spins left, Spin returns null rather than a result.
			Assert.Null(wheel.Spin());
			// Two Small payouts at level two: 200 + 200.
			Assert.Equal(400, user.Credits);
		}

		[Fact]
		public void UserModSetsAndAddsResourcesOnlyOncePerVersion()
		{
			var user = new Engine.User { Credits = 500 };
			user.SetResource("Gems", 3);
			// Absolutes set Gems to 10 outright, while Deltas add 250 to Credits.
			Func<int, UserMod> mod = version => new UserMod(new MemoryStream(Encoding.UTF8.GetBytes(
				"{ \"Version\": " + version + ", \"Message\": \"Sorry!\", \"Absolutes\": [ { \"Name\": \"Gems\", \"Count\": 10 } ], \"Deltas\": [ { \"Name\": \"Credits\", \"Count\": 250 } ] }")));

			Assert.True(mod(2).TryExecuteMod(user));
			Assert.False(mod(2).TryExecuteMod(user));
			// Repeating version 2 and then offering the lower version 1 are both refused, so the
			// delta applies once: 500 + 250 = 750.
			Assert.False(mod(1).TryExecuteMod(user));

			Assert.Equal(10, user.GetResource("Gems").Count);
			Assert.Equal(750, user.Credits);
		}
	}
}
