/*
 * Checks how the player's resources change and how gained exp turns into levels, with each
 * level-up paying that level's credit grant.
 */
using System.Collections.Generic;
using Engine;
using Xunit;

namespace Game.Tests.UserRules
{
	[Collection("Engine")]
	public class UserRulesTests
	{
		private static GameConfig Levels()
		{
			var config = new GameConfig();
			config.LevelVariants.Add(new List<Level>
			{
				new Level { LevelNum = 1, RequiredExp = 0, ExpSpinMultiplier = 1 },
				new Level { LevelNum = 2, RequiredExp = 100, CreditGrant = 500, ExpSpinMultiplier = 2 },
				new Level { LevelNum = 3, RequiredExp = 300, CreditGrant = 1000, ExpSpinMultiplier = 3 },
			});
			return config;
		}

		[Fact]
		public void ResourcesAreAddedAndSpentAndCreditsReportTheirChange()
		{
			var user = new Engine.User { Credits = 1000 };
			var changes = new List<(double, double)>();
			user.OnCreditsChanged += (from, to) => changes.Add((from, to));

			user.UpdateResource(new Resource { Name = "Credits", Count = -250 });
			// Both FreeSpin entries apply in turn: 3 − 1 = 2.
			user.UpdateResources(new[] { new Resource { Name = "FreeSpin", Count = 3 }, new Resource { Name = "FreeSpin", Count = -1 } });

			Assert.Equal(750, user.Credits);
			Assert.Equal(2, user.GetResource("FreeSpin").Count);
			// Credits change once, 1000 to 750; the FreeSpin updates raise no credit event.
			Assert.Equal(new List<(double, double)> { (1000, 750) }, changes);
		}

		[Fact]
		public void ExpPastALevelGrantsEachCrossedLevelOnce()
		{
			GameConfig.Instance = Levels();
			var user = new Engine.User { Credits = 0 };

			// This spin's reward reaches at least 300, past both level 2 and level 3.
			user.Exp += user.GetExpRewardForSpin(150, 2);

			Assert.True(user.CheckLevelUp(false));
			Assert.Equal(3, user.Level.LevelNum);
			// One check crosses two levels and pays both grants, 500 + 1000; the second finds
			// nothing new and pays nothing.
			Assert.Equal(1500, user.Credits);
			Assert.False(user.CheckLevelUp(false));
			Assert.Equal(1500, user.Credits);
		}
	}
}
