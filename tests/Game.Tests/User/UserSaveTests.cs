using System;
using Engine;
using Newtonsoft.Json;
using Serialization;
using Xunit;

namespace Game.Tests.UserRules
{
	[Collection("Engine")]
	public class UserSaveTests
	{
		private static Engine.User Played()
		{
			var user = new Engine.User { UserID = "u1", Credits = 1234, Exp = 56, HighestGrantedLevel = 2, BetAmount = 50 };
			user.UpdateResource(new Resource { Name = "FreeSpin", Count = 3 });
			user.SetFlag("SetupNewUser");
			user.SetString("LobbyFilter", "All");
			user.SetDate("SpecialDealEnd", new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc));
			user.Stats.TrackGenericInflow("Credits", "purchase", 500);
			user.Jackpots["Cleopatra:GrandJackpot"] = 99999;
			return user;
		}

		private static void AssertSame(Engine.User loaded)
		{
			Assert.Equal("u1", loaded.UserID);
			Assert.Equal(1234, loaded.Credits);
			Assert.Equal(56, loaded.Exp);
			Assert.Equal(2, loaded.HighestGrantedLevel);
			Assert.Equal(50, loaded.BetAmount);
			Assert.Equal(3, loaded.GetResource("FreeSpin").Count);
			Assert.True(loaded.HasFlag("SetupNewUser"));
			Assert.Equal("All", loaded.GetString("LobbyFilter"));
			Assert.Equal(new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc), loaded.GetDate("SpecialDealEnd"));
			Assert.Equal(500, loaded.Stats.GenericInflow["Credits"]["purchase"]);
			Assert.Equal(99999, loaded.GetJackpot("Cleopatra", "GrandJackpot", 0));
		}

		[Fact]
		public void TheLocalSaveFileKeepsTheUsersState()
		{
			UnityEngine.EngineLoop.Reset();
			string file = "UserSaveTests-" + Guid.NewGuid() + ".dat";
			Engine.User user = Played();
			user.PrepForSave();

			UnitySerializer.SerializeToFile(user.ToSavableDeepCopy(), file);

			AssertSame(UnitySerializer.DeserializeFromFiles<Engine.User>(new[] { file }));
		}

		[Fact]
		public void TheWebSaveKeepsTheUsersState()
		{
			AssertSame(JsonConvert.DeserializeObject<Engine.User>(JsonConvert.SerializeObject(Played())));
		}
	}
}
