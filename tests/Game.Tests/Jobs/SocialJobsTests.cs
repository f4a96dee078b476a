using System;
using System.IO;
using System.Linq;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	// The social jobs from the start, as example/Host runs them: the Facebook stand-in logs in the user that the
	// GAME_FB_USER file names (two app friends, one friend to invite, one gift waiting from a friend).
	[Collection("Engine")]
	public class SocialJobsTests
	{
		const string User = "{ \"id\": \"100\", \"name\": \"Ann Player\", \"friends\": [ "
			+ "{ \"id\": \"101\", \"name\": \"Bob Stone\", \"picture\": { \"data\": { \"url\": \"https://cdn.example/SlotsSlotsSlots/Events/HappyHour.png\" } } }, "
			+ "{ \"id\": \"102\", \"name\": \"Cat Reed\" }, { \"id\": \"103\", \"name\": \"Dan Ford\", \"installed\": false } ], "
			+ "\"requests\": [ { \"id\": \"5001\", \"from\": { \"id\": \"101\", \"name\": \"Bob Stone\" }, \"message\": \"Free credits!\" } ] }";

		// A start is a new process: the Facebook manager keeps no user of an earlier game.
		static void ToLobby(string userFile)
		{
			typeof(FacebookManager).GetField("mInstance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
			Environment.SetEnvironmentVariable("GAME_FB_USER", userFile);
			GameRun.ToLobby();
		}

		// A new player in the lobby (Facebook's user named or not) connects from the lobby's Facebook button; the credits before.
		static double Connect(bool named)
		{
			string file = Path.Combine(Path.GetTempPath(), "GameTests-fb-user.json");
			File.WriteAllText(file, User);
			ToLobby(named ? file : null);
			double credits = UserManager.Instance.User.Credits;
			Program.Click("FacebookButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("LoginButton"), 5f));
			Program.Click("LoginButton");
			GameRun.RunUntil(() => false, 2f);
			return credits;
		}

		[Fact]
		public void FacebookLoginGrantsTheBonusAndLoadsTheFriendsWithTheirPictures()
		{
			try
			{
				double credits = Connect(true);
				Assert.True(GameRun.RunUntil(() => GameRun.Active<GenericDialog>() != null, 5f));
				Assert.StartsWith("You've successfully connected!", GameRun.Active<GenericDialog>().BodyText.text);
				Assert.Equal(credits + 100000, UserManager.Instance.User.Credits);
				Assert.True(UserManager.Instance.User.IsFBUser);
				Assert.Equal(1, UserManager.Instance.User.GetResource("FBLoginBonus").Count);
				Assert.Equal(new[] { "Bob Stone", "Cat Reed", "Dan Ford" }, FacebookManager.Instance.LocalUser.Friends.Select(f => f.Name));
				int invitable = 0;
				FacebookManager.Instance.GetNonAppFriends(f => invitable = f.Count);
				Assert.Equal(1, invitable);
				GameRun.CloseDialogs();
				Program.Click("GiftButton");
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("SendGift_103"), 5f));
				FBFriendCell[] cells = UnityEngine.Object.FindObjectsOfType<FBFriendCell>();
				Assert.Equal("SEND INVITE", cells.Single(c => c.User.Id == "103").ButtonText.text);
				Assert.Equal("SEND GIFT", cells.Single(c => c.User.Id == "101").ButtonText.text);
				Assert.True(GameRun.RunUntil(() => cells.Single(c => c.User.Id == "101").Image.GetComponent<Renderer>().material.mainTexture != null, 5f));
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_FB_USER", null);
			}
		}

		// The server keeps progress for the Facebook user that this game can't read (a field of another type): the connect
		// says that it failed, grants nothing and leaves that progress as it was.
		[Fact]
		public void AFacebookLoginWhoseSavedProgressCantBeReadGrantsNothingAndLeavesIt()
		{
			try
			{
				string file = Path.Combine(Path.GetTempPath(), "GameTests-fb-user-200.json");
				File.WriteAllText(file, "{ \"id\": \"200\", \"name\": \"Eve Old\", \"friends\": [] }");
				ToLobby(file);
				const string saved = "{ \"HighestGrantedLevel\": \"ten\" }";
				using (System.Net.Http.HttpClient http = new System.Net.Http.HttpClient { BaseAddress = new Uri(Environment.GetEnvironmentVariable("GAME_SERVER_URL") + "/1/users/") })
				{
					Func<System.Net.Http.HttpResponseMessage, Newtonsoft.Json.Linq.JToken> user = r => Newtonsoft.Json.Linq.JObject.Parse(r.Content.ReadAsStringAsync().Result)["user"];
					Newtonsoft.Json.Linq.JToken created = user(http.PostAsync("", new System.Net.Http.StringContent("{ \"authNetwork\": 1, \"authData\": { \"networkId\": \"200\" } }")).Result);
					http.PutAsync((string)created["objectId"], new System.Net.Http.StringContent(new Newtonsoft.Json.Linq.JObject { ["gameData"] = saved }.ToString())).Wait();
					double credits = UserManager.Instance.User.Credits;
					Program.Click("FacebookButton");
					Assert.True(GameRun.RunUntil(() => GameRun.Shown("LoginButton"), 5f));
					Program.Click("LoginButton");
					Assert.True(GameRun.RunUntil(() => GameRun.Active<GenericDialog>() != null, 5f));
					Assert.StartsWith("There was an error synchronizing your progress.", GameRun.Active<GenericDialog>().BodyText.text);
					Assert.Equal(credits, UserManager.Instance.User.Credits);
					GameRun.RunUntil(() => false, 2f);
					Assert.Equal(saved, (string)user(http.GetAsync((string)created["objectId"]).Result)["gameData"]);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_FB_USER", null);
			}
		}

		[Fact]
		public void AGiftSentToAFriendWaitsADayAndAFriendsGiftIsClaimedForItsCredits()
		{
			try
			{
				Connect(true);
				GameRun.CloseDialogs();
				Program.Click("GiftButton");
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("SendGift_102"), 5f));
				Program.Click("SendGift_102");
				Assert.True(GameRun.RunUntil(() => !GameRun.Shown("SendGift_102") && GameRun.Shown("SendGift_101"), 2f));
				Assert.Contains("102", UserManager.Instance.User.PendingGiftSends.Keys);
				Program.Click("GiftCloseButton");
				Program.Click("InboxButton");
				Assert.True(GameRun.RunUntil(() => GameRun.Shown("Accept_5001"), 5f));
				FBGiftCell gift = UnityEngine.Object.FindObjectsOfType<FBGiftCell>().Single(c => c.Request != null);
				Assert.Equal("Bob Stone", gift.Name.text);
				Assert.Equal("+10,000", gift.Reward.text);
				double credits = UserManager.Instance.User.Credits;
				Program.Click("Accept_5001");
				Assert.True(GameRun.RunUntil(() => !GameRun.Shown("Accept_5001"), 2f));
				Assert.Equal(credits + 10000, UserManager.Instance.User.Credits);
				System.Collections.Generic.List<FBRequest> left = null;
				FacebookManager.Instance.GetRequests(r => left = r, false);
				Assert.True(GameRun.RunUntil(() => left != null, 2f));
				Assert.Empty(left);
			}
			finally
			{
				Environment.SetEnvironmentVariable("GAME_FB_USER", null);
			}
		}

		[Fact]
		public void GiftsWithoutFacebookAskToLogInAndACancelledLoginGrantsNothing()
		{
			ToLobby(null);
			double credits = UserManager.Instance.User.Credits;
			Program.Click("GiftButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Active<GenericDialog>() != null, 3f));
			Assert.Equal("You need to be logged into Facebook to send and receive gifts.", GameRun.Active<GenericDialog>().BodyText.text);
			Program.Click("DialogOkButton");
			Assert.True(GameRun.RunUntil(() => GameRun.Shown("LoginButton"), 3f));
			Program.Click("LoginButton");
			GameRun.RunUntil(() => false, 2f);
			Assert.False(UserManager.Instance.User.IsFBUser);
			Assert.Equal(credits, UserManager.Instance.User.Credits);
			Assert.True(GameRun.Shown("FacebookButton"));
		}

		// A click on the admin object opens the admin page's home; the screen lists the buttons its GUI drew, which the
		// host's click presses. The incentive page's cheats move the last play back six hours and the incentives an hour; the
		// log page shows the game's log lines; X closes the page.
		[Fact]
		public void TheAdminPageOpensOnItsObjectAndItsIncentiveCheatMovesTheLastPlayBackSixHours()
		{
			ToLobby(null);
			Program.Click("Admin");
			Assert.Contains("GUI Box: Admin Page  v" + PlatformConstants.GAME_VERSION + "\nGUI Button: X\nGUI Button: Player Data\n", Program.Screen());
			Program.Click("Incentives");
			Assert.Contains("GUI Button: Shift last played by 6 hours\n", Program.Screen());
			Engine.User user = UserManager.Instance.User;
			DateTime played = user.Stats.LastPlayed.Value;
			Program.Click("Shift last played by 6 hours");
			Assert.Equal(played.AddHours(-6), user.Stats.LastPlayed.Value);
			// Two shifts of all incentives move each target two hours earlier; one that falls in the past comes 5 s from the press.
			System.Collections.Generic.List<DateTime> targets = user.PendingIncentives.Select(i => i.TargetTime).ToList();
			Program.Click("Shift all incentives by 1 hour");
			Program.Click("Shift all incentives by 1 hour");
			DateTime now = DateTime.UtcNow;
			Assert.All(user.PendingIncentives.Zip(targets), p => Assert.True(p.Second.AddHours(-2) > now ? p.First.TargetTime == p.Second.AddHours(-2) : p.First.TargetTime > now && p.First.TargetTime <= now.AddSeconds(5)));
			Program.Click("Back");
			Program.Click("View Logs");
			Program.Click("Logs (Off)");
			Assert.Contains("GUI Button: [Amplitude] logEvent Lobby_StartCompleted ", Program.Screen());
			Program.Click("X");
			Assert.DoesNotContain("\nGUI ", Program.Screen());
		}
	}
}
