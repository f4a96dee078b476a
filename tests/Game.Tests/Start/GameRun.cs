using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Game.Tests.Start
{
	// The game run from its start as example/Host runs it: a new player (empty save folder), the server stand-in on a free
	// port of this machine, the host's scene builders, and the frame loop driven by the test.
	public static class GameRun
	{
		public static void Start(bool newPlayer = true)
		{
			EngineLoop.Reset();
			// The game saves its player on a thread, up to a second after it asks: with the last game gone (nothing asks
			// again), its save ends before a new player's files go, or it would bring that player back.
			if (newPlayer && UserManager.Persistence != null && UserManager.Instance.User != null)
			{
				// The loop is capped at 1000 steps of 5 ms, about five seconds, so a save that
				// never reports does not hang the test.
				bool saved = false;
				UserManager.Persistence[0].SaveUser(UserManager.Instance.User, () => saved = true);
				new GameObject("UnityRunner").AddComponent<UnityRunner>();
				for (int i = 0; i < 1000 && !saved; i++)
				{
					EngineLoop.Step();
					System.Threading.Thread.Sleep(5);
				}
				// This drops the runner and loop state used for the save before the new game
				// starts.
				EngineLoop.Reset();
			}
			if (Environment.GetEnvironmentVariable("GAME_SERVER_URL") == null)
			{
				TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
				probe.Start();
				int port = ((IPEndPoint)probe.LocalEndpoint).Port;
				probe.Stop();
				Environment.SetEnvironmentVariable("GAME_SERVER_URL", "http://127.0.0.1:" + port);
				// The variables are only set when missing, so all runs in one process share one
				// server URL and one data folder.
				Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "GameTests-" + Guid.NewGuid().ToString("N")));
			}
			if (newPlayer && Directory.Exists(Application.persistentDataPath))
			{
				// Only top-level files go; subfolders stay.
				foreach (string file in Directory.GetFiles(Application.persistentDataPath))
				{
					File.Delete(file);
				}
			}
			// A fixed seed keeps Unity's random draws the same from run to run.
			UnityEngine.Random.InitState(1);
			Program.Start();
		}

		// A new player in the lobby: the first day's bonus collected, and the dialogs queued behind it (events, offers) closed.
		public static void ToLobby()
		{
			Start();
			// With no collect button within 30 game seconds, the click is skipped.
			if (RunUntil(() => Object.FindObjectsOfType<tk2dUIItem>().Any(i => i.name == "CollectButton" && i.gameObject.activeInHierarchy)))
			{
				Program.Click("CollectButton");
			}
			CloseDialogs();
		}

		// Closes the dialogs shown and those queued behind them, as the player would close them.
		public static void CloseDialogs()
		{
			RunUntil(() =>
			{
				DialogView[] shown = Object.FindObjectsOfType<DialogView>().Where(d => d.gameObject.activeInHierarchy).ToArray();
				foreach (DialogView dialog in shown)
				{
					// The check ends only when a pass finds nothing shown, so dialogs that open
					// after a close are closed too, within 10 seconds.
					dialog.Close();
				}
				return shown.Length == 0;
			}, 10f);
		}

		// Whether the button of that name is on an active object.
		public static bool Shown(string name)
		{
			return Object.FindObjectsOfType<tk2dUIItem>().Any(i => i.gameObject.name == name && i.gameObject.activeInHierarchy);
		}

		// The first active component of that type.
		public static T Active<T>() where T : Component
		{
			return Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.activeInHierarchy);
		}

		// Runs frames until the condition holds, at most the given game seconds; tells whether it held.
		public static bool RunUntil(Func<bool> condition, float seconds = 30f)
		{
			// Time advances by one fixed step per frame; the condition is checked once more at the
			// limit.
			for (float t = 0; t < seconds; t += EngineLoop.FixedStep)
			{
				if (condition())
				{
					return true;
				}
				EngineLoop.Step();
			}
			return condition();
		}
	}
}
