/*
 * Checks the player's reward rules: the daily bonus scaled by an event multiplier, a progressive
 * jackpot that grows with elapsed time and resets when won, and a tournament reward paid by the
 * place reached.
 */
using System;
using System.Collections.Generic;
using Engine;
using Xunit;

namespace Game.Tests.UserRules
{
	[Collection("Engine")]
	public class UserRewardsTests
	{
		[Fact]
		public void TheDailyBonusPaysTheLevelsBonusTimesTheEventMultiplier()
		{
			var config = new GameConfig();
			config.LevelVariants.Add(new List<Level> { new Level { LevelNum = 1, RequiredExp = 0, DailyBonus = 1000 } });
			GameConfig.Instance = config;
			var user = new Engine.User { Credits = 10 };
			// 1000 × 1.5 = 1500 collected; the 500 above the level's bonus is reported as the
			// buff, and credits become 10 + 1500.
			user.SetResource("DailyBonusCreditMultiplier", 1.5);

			Resource collected = user.CollectBonus();

			Assert.Equal(1500, collected.Count);
			Assert.Equal(500, user.DailyBonusCreditBuff);
			Assert.Equal(1510, user.Credits);
			Assert.True(DateTime.Now - user.LastCollection < TimeSpan.FromMinutes(1));
		}

		[Fact]
		public void AProgressiveJackpotGrowsWithTimeAndStartsAgainWhenWon()
		{
			var config = new GameConfig();
			config.ProgressiveJackpotConfigs["Cleo"] = new ProgressiveJackpotConfig
			{
				Jackpots = { new ProgressiveJackpotConfig.Tier { Name = "GrandJackpot", StartValue = 1000, GrowthPerSecond = 10 } }
			};
			GameConfig.Instance = config;
			var user = new Engine.User();

			user.InitJackpotCounters();
			// Moving the last update ten seconds back makes the next call add ten seconds of
			// growth: 1000 + 10 × 10 = 1100, with 1 of slack for the time the test itself takes.
			user.JackpotsUpdated -= TimeSpan.FromSeconds(10);
			user.InitJackpotCounters();
			Assert.InRange(user.GetJackpot("Cleo", "GrandJackpot", 0), 1100, 1101);

			user.ResetJackpot("Cleo", "GrandJackpot");
			Assert.Equal(1000, user.GetJackpot("Cleo", "GrandJackpot", 0));
		}

		[Fact]
		public void ATournamentPaysThePlaceThatTheSpinsReached()
		{
			var user = new Engine.User { Credits = 0 };
			// Started ten seconds ago, so both recorded opponent points, at 1 and 5 seconds, lie
			// within the time already run.
			var tournament = new Tournament { StartTime = DateTime.UtcNow.AddSeconds(-10), Duration = TimeSpan.FromHours(1) };
			tournament.Opponents.Add(new TournamentEntrant { Recording = new List<TournamentDataPoint> { new TournamentDataPoint { Time = TimeSpan.FromSeconds(5), EndScore = 500 } } });
			tournament.Opponents.Add(new TournamentEntrant { Recording = new List<TournamentDataPoint> { new TournamentDataPoint { Time = TimeSpan.FromSeconds(1), EndScore = 50 } } });
			user.SetTournamentForMachine("Cleo", tournament);

			user.RecordSpin("Cleo", 100, 200, false);
			user.StepTournament("Cleo");

			Assert.Equal(1, user.GetPlaceInTournament("Cleo"));
			// First place pays 30, which is also added to the zero balance.
			Assert.Equal(30, user.GrantTournamentReward("Cleo"));
			Assert.Equal(30, user.Credits);
		}
	}
}
