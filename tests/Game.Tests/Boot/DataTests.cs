/*
 * Checks which game config is loaded at start: the one shipped in src/Resources, or a downloaded
 * copy saved under Application.persistentDataPath. The copy is used only when its Version is
 * higher. Load clears GameConfig.Instance and runs the LoadGameConfig step, which must complete
 * before Execute returns.
 */
using System;
using System.IO;
using Engine;
using UnityEngine;
using Xunit;

namespace Game.Tests.Boot
{
	[Collection("Engine")]
	public class DataTests
	{
		/// <summary>
		/// Climbs parent folders from the test binaries until one contains src/Resources.
		/// </summary>
		private static string Shipped(string file)
		{
			string dir = AppContext.BaseDirectory;
			while (!Directory.Exists(Path.Combine(dir, "src", "Resources")))
			{
				dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
			}
			return Path.Combine(dir, "src", "Resources", file);
		}

		private static int Load()
		{
			GameConfig.Instance = null;
			bool done = false;
			// The failure callback rethrows, so any load error fails the test.
			new LoadGameConfig("Game.bytes").Execute(() => done = true, e => { throw e; });
			Assert.True(done);
			return GameConfig.Instance.Version;
		}

		[Fact]
		public void TheShippedGameConfigLoadsUnlessASavedDownloadIsNewer()
		{
			EngineLoop.Reset();
			// The shipped bytes are registered as the resource named Game, for LoadGameConfig to
			// find.
			EngineLoop.RegisterResource("Game", new TextAsset(File.ReadAllBytes(Shipped("Game.bytes"))));
			string saved = Path.Combine(Application.persistentDataPath, "Game.bytes");
			// Deleting the saved copy first makes the first load use the shipped config.
			File.Delete(saved);

			int shipped = Load();
			Assert.True(GameConfig.Instance.Levels.Count > 1);

			// A saved copy one version newer, with a single level, replaces the shipped config.
			File.WriteAllText(saved, "{ \"Version\": " + (shipped + 1) + ", \"LevelVariants\": [ [ { \"LevelNum\": 1 } ] ] }");
			Assert.Equal(shipped + 1, Load());
			Assert.Single(GameConfig.Instance.Levels);

			// An older saved copy is ignored, and the shipped version loads.
			File.WriteAllText(saved, "{ \"Version\": " + (shipped - 1) + " }");
			Assert.Equal(shipped, Load());
			File.Delete(saved);
		}
	}
}
