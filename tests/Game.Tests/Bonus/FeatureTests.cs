/*
 * Tests the racing, match-X pick and multi-scatter jackpot features on their own, outside a slot
 * machine. Column and Result build a SpinResult by hand from named symbols, so the scatter test
 * controls exactly what is on the reels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Engine;
using Xunit;

namespace Game.Tests.Bonus
{
	[Collection("Engine")]
	public class FeatureTests
	{
		private static List<Symbol> Column(params string[] names)
		{
			return names.Select(n => new Symbol { Name = n }).ToList();
		}

		/// <summary>
		/// When won is true, one empty Winning is added; otherwise the result has no winnings.
		/// </summary>
		private static SpinResult Result(bool won, params List<Symbol>[] reels)
		{
			SpinResult result = new SpinResult();
			result.MachineSymbols.AddRange(reels);
			if (won)
			{
				result.Winnings.Add(new Winning());
			}
			return result;
		}

		[Fact]
		public void ARacingRewardIsPaidOnlyWhenThePlayersContenderLeads()
		{
			// There are two contenders, and the finish line is far enough away that no race ends
			// in 40 spins of at most 10 each. The test treats RacingContenders[0] as the player's
			// contender.
			var config = new RacingConfig { Contenders = 2, MinMove = 1, MaxMove = 10, FinishLineDistance = 1000, SmallRewardFrequency = 0.01f, MediumRewardFrequency = 0.5f, SmallReward = 1 };
			var feature = new RacingFeature(new List<RacingConfig> { config });
			var user = new User { Credits = 0 };
			var random = new Random(9);
			double paid = 0;
			for (int i = 0; i < 40; i++)
			{
				RacingDisplayMechanic display = feature.Race(new Spin { BetAmount = 10 }, user, random);
				bool leads = feature.GetLeadingContender() == feature.RacingContenders[0];
				// The reward animation shows only while the player's contender leads, and the loss
				// animation only while it does not.
				Assert.False(display.ShowSmallRewardAnimation && !leads);
				Assert.False(display.ShowSmallRewardAnimationLoss && leads);
				// Each shown small reward is SmallReward 1 × bet 10 = 10.
				paid += display.ShowSmallRewardAnimation ? 10 : 0;
			}
			// Seed 9 yields at least one reward, so the equality below is not vacuous.
			Assert.True(paid > 0);
			Assert.Equal(paid, user.Credits);
		}

		[Fact]
		public void MatchXPicksShowTheWinningAssetTheRequiredTimesAndNoOtherAsMany()
		{
			var results = new List<object>
			{
				new Dictionary<string, object> { { "Asset", "gem" }, { "Multiplier", 5 } },
				new Dictionary<string, object> { { "Asset", "coin" }, { "Multiplier", 2 } },
				new Dictionary<string, object> { { "Asset", "bar" }, { "Multiplier", 1 } }
			};
			var feature = new MatchXPickFeature(new PickMatchThreeBonusConfig(3, results));
			var user = new User { Credits = 0 };
			Spin spin = feature.Spin(10, user, new Random(10));
			Dictionary<string, int> shown = feature.Picks.GroupBy(p => p.Asset).ToDictionary(g => g.Key, g => g.Count());
			// The winning asset is shown exactly the required 3 times, and every other asset fewer
			// times.
			Assert.Equal(3, shown[spin.Result.WinningAssetName]);
			Assert.All(shown.Where(s => s.Key != spin.Result.WinningAssetName), s => Assert.True(s.Value < 3));
			// The last pick is the one that completes the winning set.
			Assert.Equal(spin.Result.WinningAssetName, feature.Picks.Last().Asset);
			// The pay is the winning asset's Multiplier × bet 10; a gem win pays 50.
			Assert.Equal(feature.Config.PossibleResults.First(r => r.Asset == spin.Result.WinningAssetName).Multiplier * 10, user.Credits);
		}

		[Fact]
		public void ScattersPayTheJackpotOfTheirCountWhenTheBetQualifies()
		{
			var config = new MultiScatterJackpotConfig { Symbol = "S", MinBet = 5, MatchCounts = new List<int> { 3, 4 }, Jackpots = new List<double> { 50, 500 } };
			// S appears twice on each of the two reels, four times in all.
			SpinResult result = Result(false, Column("S", "A", "S"), Column("S", "S", "B"));
			// A bet of 1 is below MinBet 5, so there is no result.
			Assert.Null(config.GetResult(result, 1));
			Assert.Equal(4, config.GetResult(result, 10).MatchCount);
			// A count of 4 picks the jackpot 500, which is paid × bet 10 = 5000 as one
			// WinningJackpot added to the result's winnings.
			Assert.Equal(5000, result.Winnings.OfType<WinningJackpot>().Single().Reward.Count);
		}
	}
}
