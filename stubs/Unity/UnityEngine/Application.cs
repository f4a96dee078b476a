// Stand-in for UnityEngine: Application, player settings and paths (GAME_DATA_PATH names persistentDataPath) and level loading.
using System;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		internal static void RaiseLog(string condition, object message, LogType type)
		{
			LogCallback handler = logMessageReceived;
			if (handler != null)
			{
				Exception exception = message as Exception;
				handler(condition, exception != null ? exception.StackTrace ?? string.Empty : Environment.StackTrace, type);
			}
		}

		internal static string s_PersistentDataPath;

		/// <summary>
		/// Comes from GAME_DATA_PATH, or else SlotsGameData under the temp folder, and the folder
		/// is created on first read.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_PersistentDataPath == null)
				{
					string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "SlotsGameData");
					Directory.CreateDirectory(path);
					s_PersistentDataPath = path;
				}
				return s_PersistentDataPath;
			}
		}

		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }
		public static string unityVersion { get { return "5.6.7f1"; } }
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// Always reports a LAN connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
				if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		public static string loadedLevelName { get { return SceneManager.GetActiveScene().name; } }

		public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
		public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
		public static AsyncOperation LoadLevelAsync(string levelName) { return SceneManager.LoadSceneAsync(levelName); }
		public static AsyncOperation LoadLevelAsync(int index) { return SceneManager.LoadSceneAsync(index); }

		/// <summary>
		/// Only logs the URL; nothing is opened.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		public static void Quit() { EngineLoop.Quit(); }
	}
}
