// Stand-in for UnityEngine: Caching, the record of downloaded asset bundle versions.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Caching
	{
		/// <summary>
		/// Kept in memory only; Unity's cache persists on disk.
		/// </summary>
		internal static readonly HashSet<string> s_Cached = new HashSet<string>();

		public static bool ready { get { return true; } }

		public static bool IsVersionCached(string url, int version)
		{
			lock (s_Cached) return s_Cached.Contains(Key(url, version));
		}

		public static bool CleanCache()
		{
			lock (s_Cached) s_Cached.Clear();
			return true;
		}

		internal static void MarkCached(string url, int version)
		{
			lock (s_Cached) s_Cached.Add(Key(url, version));
		}

		static string Key(string url, int version) { return version + "|" + url; }
	}
}
