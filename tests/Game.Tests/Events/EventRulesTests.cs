using System;
using System.Collections.Generic;
using System.Threading;
using Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests.Events
{
	[Collection("Engine")]
	public class EventRulesTests
	{
		private class RecordingJob : ThreadedJob
		{
			public int WorkerThread;
			public int FinishedThread;
			public readonly ManualResetEventSlim WorkDone = new ManualResetEventSlim();

			protected override void ThreadFunction()
			{
				WorkerThread = Thread.CurrentThread.ManagedThreadId;
				WorkDone.Set();
			}

			protected override void OnFinished()
			{
				FinishedThread = Thread.CurrentThread.ManagedThreadId;
			}
		}

		[Fact]
		public void ThreadedJobWorksOffThreadAndFinishesOnTheFrameLoop()
		{
			EngineLoop.Reset();
			var job = new RecordingJob();
			job.Start();
			Assert.True(job.WorkDone.Wait(5000));
			Thread.Sleep(50);
			Assert.Equal(0, job.FinishedThread);

			EngineLoop.Step();

			Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, job.WorkerThread);
			Assert.Equal(Thread.CurrentThread.ManagedThreadId, job.FinishedThread);
		}

		[Fact]
		public void TournamentPoolGrowsWithTheElapsedShareOfTheOpponentsPoolPlusTheUsersBets()
		{
			var tournament = new Tournament
			{
				TotalRewardPool = 10000,
				UserTotalBet = 300,
				Duration = TimeSpan.FromMinutes(10),
				StartTime = DateTime.UtcNow - TimeSpan.FromMinutes(5)
			};

			Assert.InRange(tournament.CurrentRewardPool, 5290, 5310);
			tournament.StartTime = DateTime.UtcNow - TimeSpan.FromHours(1);
			Assert.Equal(10300, tournament.CurrentRewardPool);
		}

		[Fact]
		public void ConditionsOfTheConfigJudgeThePlayersLevelPaymentsTenureAndVIPTier()
		{
			var config = new GameConfig();
			config.LevelVariants.Add(new List<Level> { new Level { LevelNum = 1, RequiredExp = 0 }, new Level { LevelNum = 2, RequiredExp = 100 } });
			GameConfig.Instance = config;
			var user = new Engine.User { Exp = 150 };
			user.Stats.InstallDate = DateTime.UtcNow.AddDays(-3);
			UserManager.Instance.User = user;
			Func<string, bool> verdict = json => Condition.AreConditionsValid(Condition.ParseConditions((List<object>)MiniJSON.Json.Deserialize(json)));

			Assert.True(verdict("[{\"Type\":\"PlayerLevel\",\"MinLevel\":2}]"));
			Assert.False(verdict("[{\"Type\":\"PlayerLevel\",\"MinLevel\":1,\"MaxLevel\":1}]"));
			Assert.True(verdict("[{\"Type\":\"IsPayer\",\"Value\":false}]"));
			Assert.False(verdict("[{\"Type\":\"IsPayer\"}]"));
			Assert.True(verdict("[{\"Type\":\"Tenure\",\"MinDays\":2,\"MaxDays\":5}]"));
			Assert.False(verdict("[{\"Type\":\"Tenure\",\"MinDays\":7}]"));
			Assert.True(verdict("[{\"Type\":\"VIPTier\",\"Tier\":\"0\"}]"));
			Assert.False(verdict("[{\"Type\":\"VIPTier\",\"Tier\":\"1\"}]"));
			Assert.False(verdict("[{\"Type\":\"PlayerLevel\",\"MinLevel\":2},{\"Type\":\"IsPayer\"}]"));
			user.Stats.PayerStatus = true;
			Assert.True(verdict("[{\"Type\":\"PlayerLevel\",\"MinLevel\":2},{\"Type\":\"IsPayer\"}]"));
		}

		// The incentives are collected when the game comes back to the foreground.
		[Fact]
		public void AnIncentivePaysOnlyBetweenItsTargetAndItsExpiryAndAnExpiredOneIsDropped()
		{
			Game.Tests.Start.GameRun.Start();
			Assert.True(Game.Tests.Start.GameRun.RunUntil(() => PersistedLogicManager.Instance != null && UserManager.Instance.User != null));
			Engine.User user = UserManager.Instance.User;
			Func<double, double, Incentive> incentive = (target, expire) => new NotifIncentive
			{
				TargetTime = DateTime.UtcNow.AddHours(target),
				ExpireTime = DateTime.UtcNow.AddHours(expire),
				Reward = new List<Resource> { new Resource { Name = "Credits", Count = 500 } }
			};
			Incentive due = incentive(-1, 23), later = incentive(1, 25), expired = incentive(-25, -1);
			user.PendingIncentives = new List<Incentive> { due, later, expired };
			double credits = user.Credits;

			PersistedLogicManager.Instance.gameObject.SendMessage("OnApplicationPause", false);

			Assert.Equal(credits + 500, user.Credits);
			Assert.Contains(later, user.PendingIncentives);
			Assert.DoesNotContain(due, user.PendingIncentives);
			Assert.DoesNotContain(expired, user.PendingIncentives);
		}

		[Fact]
		public void SweepstakesRunsFromItsStartUntilItsEnd()
		{
			SweepstakesEvent sweepstakes = SweepstakesEvent.BuildFromConfig(new Dictionary<string, object>
			{
				{ "Key", "Spring" }, { "Start", "2030-04-01 00:00" }, { "End", "2030-05-01 00:00" }
			});

			Assert.False(sweepstakes.IsActive(new DateTime(2030, 3, 31, 23, 59, 0)));
			Assert.True(sweepstakes.IsActive(new DateTime(2030, 4, 1)));
			Assert.False(sweepstakes.IsActive(new DateTime(2030, 5, 1)));
		}

		[Fact]
		public void RateAppStarReportsItsRating()
		{
			EngineLoop.Reset();
			var go = new GameObject("RateAppDialog");
			var dialog = go.AddComponent<RateAppDialog>();
			dialog.CloseButton = new GameObject("Close").AddComponent<tk2dUIItem>();
			dialog.Stars = new tk2dUIItem[5];
			for (int i = 0; i < 5; i++)
			{
				dialog.Stars[i] = new GameObject("Star" + i).AddComponent<tk2dUIItem>();
			}
			int rating = 0;
			dialog.OnStar += r => rating = r;
			EngineLoop.Step();

			dialog.Stars[3].SimulateClick();

			Assert.Equal(4, rating);
		}
	}
}
