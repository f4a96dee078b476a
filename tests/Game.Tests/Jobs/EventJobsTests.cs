using System;
using System.Linq;
using Engine;
using Game.Tests.Start;
using UnityEngine;
using Xunit;

namespace Game.Tests.Jobs
{
	// The events' jobs (60-71) from the start, as example/Host runs them.
	[Collection("Engine")]
	public class EventJobsTests
	{
		static T Active<T>() where T : Component
		{
			return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
		}

		static bool Shown(string name)
		{
			return UnityEngine.Object.FindObjectsOfType<tk2dUIItem>().Any(i => i.gameObject.name == name && i.gameObject.activeInHierarchy);
		}

		// A new player: the lobby opens with the daily bonus first, collected; the dialogs queued behind it follow.
		static void ToLobbyPastDailyBonus()
		{
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => Shown("CollectButton"), 60f));
			Program.Click("CollectButton");
		}

		[Fact]
		public void GameEventOfTheRemoteConfigOpensItsDialogInTheLobby()
		{
			ToLobbyPastDailyBonus();
			GameEvent ev = GameEventManager.Instance.ActiveEvent;
			Assert.True(GameRun.RunUntil(() => Active<GameEventDialog>() != null, 10f));
			Program.Click("EventCloseButton");
			Assert.True(GameRun.RunUntil(() => Active<GameEventDialog>() != null && Active<GameEventDialog>().ComingSoon.text == ev.ComingSoon, 10f));
			GameEventDialog dialog = Active<GameEventDialog>();
			Assert.Equal("HappyHour", ev.Key);
			Assert.Equal(ev.ComingSoon, dialog.ComingSoon.text);
			Assert.EndsWith("Days Remaining", dialog.TimeRemaining.text);
			Assert.True(UserManager.Instance.User.Dates.ContainsKey(ev.GetDialogSeenKey()));
			Program.Click("EventCloseButton");
			Assert.True(GameRun.RunUntil(() => Active<GameEventDialog>() == null, 3f));
		}

		[Fact]
		public void GameEventWhoseDatesHavePassedIsNotActive()
		{
			ToLobbyPastDailyBonus();
			GameEvent ev = GameEventManager.Instance.ActiveEvent;
			ev.Conditions.OfType<DateRangeCondition>().First().EndDate = DateTime.Now.AddMinutes(-1);
			Assert.Null(GameEventManager.Instance.ActiveEvent);
			Assert.Equal("N/A", GameEventManager.Instance.FormatRemainingTime(ev));
		}
	
		[Fact]
		public void PromotionQueueRunsItsFirstEventAndShowsItsDialogBeforeTheGameEvent()
		{
			ToLobbyPastDailyBonus();
			PromotionEvent first = GameEventManager.Instance.ActivePromotionEvents().Single();
			Assert.Equal("StoreWeek", first.Key);
			Assert.True(GameRun.RunUntil(() => Active<GameEventDialog>() != null, 10f));
			Assert.Equal(first.ComingSoon, Active<GameEventDialog>().ComingSoon.text);
			Assert.True(UserManager.Instance.User.Dates.ContainsKey(first.GetDialogSeenKey()));
		}

		[Fact]
		public void PromotionQueueSkipsAnEventThePlayerHasSeen()
		{
			ToLobbyPastDailyBonus();
			UserManager.Instance.User.ActivePromotionalEvents.Clear();
			UserManager.Instance.User.SeenPromotionalEvents.Add("StoreWeek");
			Assert.Equal("StoreWeekend", GameEventManager.Instance.ActivePromotionEvents(false).Single().Key);
		}
	}
}
