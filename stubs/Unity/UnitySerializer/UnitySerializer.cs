// Stand-in for Unity Serializer (whydoidoit): objects saved to and loaded from files in Application.persistentDataPath, as JSON through Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Serialization
{
	public static class UnitySerializer
	{
		private static readonly JsonSerializerSettings settings = new JsonSerializerSettings
		{
			TypeNameHandling = TypeNameHandling.Auto,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
		};

		public static bool Verbose;

		public static void SerializeToFile(object item, string file)
		{
			string path = FullPath(file);
			string temp = path + ".tmp";
			File.WriteAllText(temp, JsonConvert.SerializeObject(item, typeof(object), settings));
			File.Move(temp, path, true);
			if (Verbose)
			{
				UnityEngine.Debug.Log("[UnitySerializer] Saved " + path);
			}
		}

		public static T DeserializeFromFile<T>(string file) where T : class
		{
			string path = FullPath(file);
			if (!File.Exists(path))
			{
				return null;
			}
			return JsonConvert.DeserializeObject<T>(File.ReadAllText(path), settings);
		}

		public static T DeserializeFromFiles<T>(IEnumerable<string> files) where T : class
		{
			var existing = files.Select(FullPath).Where(File.Exists).OrderByDescending(File.GetLastWriteTimeUtc).ToList();
			Exception lastError = null;
			foreach (string path in existing)
			{
				try
				{
					T item = JsonConvert.DeserializeObject<T>(File.ReadAllText(path), settings);
					if (item != null)
					{
						return item;
					}
				}
				catch (Exception e)
				{
					lastError = e;
					if (Verbose)
					{
						UnityEngine.Debug.Log("[UnitySerializer] Could not read " + path + ": " + e.Message);
					}
				}
			}
			if (existing.Count > 0)
			{
				throw new InvalidDataException("None of the saved files could be read", lastError);
			}
			return null;
		}

		public static void CopySerializedFile(string from, string to)
		{
			File.Copy(FullPath(from), FullPath(to), true);
		}

		private static string FullPath(string file)
		{
			return Path.Combine(UnityEngine.Application.persistentDataPath, file);
		}
	}
}
