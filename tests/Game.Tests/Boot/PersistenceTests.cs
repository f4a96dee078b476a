/*
 * Writes the rocket id, network data and experiments through one LocalFileCache, then checks that
 * a new instance reads all of them back from the file in Application.persistentDataPath.
 */
using System.Collections.Generic;
using System.IO;
using Talvirio.Api;
using UnityEngine;
using Xunit;

namespace Game.Tests.Boot
{
	[Collection("Engine")]
	public class PersistenceTests
	{
		[Fact]
		public void TheNetworkCacheIsReadBackOnTheNextStart()
		{
			EngineLoop.Reset();
			// Removing any earlier file ensures the values read back come from this test.
			File.Delete(Path.Combine(Application.persistentDataPath, LocalFileCache.FileName));
			var cache = new LocalFileCache();
			cache.UpdateRocketId("rocket-1");
			cache.UpdateNetworkData(new NetworkGameData { TotalSpend = 9.99f, VipTier = 2 });
			cache.UpdateExperiments(new Dictionary<string, int> { { "CrossPromo", 1 } });

			// A new instance has only the file to read from.
			var next = new LocalFileCache();

			Assert.Equal("rocket-1", next.Data.RocketId);
			Assert.Equal(9.99f, next.Data.NetworkData.TotalSpend);
			Assert.Equal(2, next.Data.NetworkData.VipTier);
			Assert.Equal(1, next.Data.NetworkExperiments["CrossPromo"]);
		}
	}
}
