/*
 * Three lobby helpers are checked on their own. The admin logger records Debug output by message
 * text. The repeating container activates only the tiles inside a window. The idle fader lowers
 * lobby music and brings it back. The last two tests reset EngineLoop first, so their timing
 * starts from zero.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests.Lobby
{
	[Collection("Engine")]
	public class LobbyRulesTests
	{
		[Fact]
		public void AdminLogKeepsEachMessageWithItsTypeAndStackTrace()
		{
			var logger = new AdminLogger();

			Debug.Log("lobby loaded");
			Debug.LogError("bundle missing");

			Assert.Equal(LogType.Log, logger.LogTypes["lobby loaded"]);
			Assert.Equal(LogType.Error, logger.LogTypes["bundle missing"]);
			// The trace kept for the error contains this test's method name, so it is taken where
			// Debug.LogError was called.
			Assert.Contains("AdminLogKeepsEachMessageWithItsTypeAndStackTrace", logger.LogStrings.Single(l => l.Key == "bundle missing").Value);
		}

		[Fact]
		public void RepeatingContainerShowsOnlyTheTilesInTheVisibleWindow()
		{
			EngineLoop.Reset();
			var container = new GameObject("Path").AddComponent<RepeatingContainer>();
			container.ElementPrefab = EngineLoop.BuildAsset(() => new GameObject("Tile"));
			container.ElementLength = 10f;

			container.SetLength(100f);
			container.ToggleVisibleElements(25f, 20f);

			var tiles = Enumerable.Range(0, container.transform.childCount).Select(i => container.transform.GetChild(i)).ToList();
			// A length of 100 with 10-unit tiles is expected to give 11 children, one more than
			// 100 / 10, with tiles at 0, 10, …, 100.
			Assert.Equal(11, tiles.Count);
			// The window given as 25 and 20 is expected to leave active only the tiles at 20, 30
			// and 40. These are the ones whose 10-unit span overlaps 25 to 45.
			Assert.Equal(new[] { 20f, 30f, 40f }, tiles.Where(t => t.gameObject.activeSelf).Select(t => t.localPosition.x).ToArray());
		}

		[Fact]
		public void IdleLobbyMusicFadesOutAndComesBackOnInteraction()
		{
			EngineLoop.Reset();
			var go = new GameObject("Lobby");
			var music = go.AddComponent<AudioSource>();
			music.volume = 0.8f;
			var fader = go.AddComponent<MusicIdleFade>();
			fader.IdleSeconds = 10f;
			fader.FadeOutSeconds = 2f;
			fader.Init(music);

			EngineLoop.RunFor(9f);
			// At 9 s the 10 s idle time has not run out, so the volume set before Init is
			// untouched.
			Assert.Equal(0.8f, music.volume);
			EngineLoop.RunFor(3.5f);
			// By 12.5 s the idle time and the 2 s fade have both passed.
			Assert.Equal(0f, music.volume);

			fader.StartFadeInCurrentMusic(1f);
			EngineLoop.RunFor(1.1f);
			// A 1 s fade-in restores the 0.8 volume the fader started from, within three decimal
			// places.
			Assert.Equal(0.8f, music.volume, 3);
		}
	}
}
