// Stand-in for UnityEngine: PlayerPrefs, key/value settings kept in PlayerPrefs.json in Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static readonly object s_Lock = new object();
		static Dictionary<string, object> s_Values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				if (s_Values != null) return s_Values;
				s_Values = new Dictionary<string, object>();
				try
				{
					if (File.Exists(FilePath))
					{
						JObject json = JObject.Parse(File.ReadAllText(FilePath));
						foreach (JProperty p in json.Properties())
						{
							if (p.Value.Type == JTokenType.Integer) s_Values[p.Name] = p.Value.Value<int>();
							else if (p.Value.Type == JTokenType.Float) s_Values[p.Name] = p.Value.Value<float>();
							else s_Values[p.Name] = p.Value.ToString();
						}
					}
				}
				catch (System.Exception e)
				{
					Debug.LogWarning("PlayerPrefs: could not read " + FilePath + ": " + e.Message);
				}
				return s_Values;
			}
		}

		internal static void Unload()
		{
			lock (s_Lock) s_Values = null;
		}

		static void Set(string key, object value)
		{
			lock (s_Lock)
			{
				Values[key] = value;
				// Each Set writes the whole file to disk at once in this stub, whereas Unity keeps
				// changes in memory until Save is called or the application quits.
				Save();
			}
		}

		static T Get<T>(string key, T defaultValue)
		{
			lock (s_Lock)
			{
				object v;
				return Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
			}
		}
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key) { return Get(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }

		public static bool HasKey(string key)
		{
			lock (s_Lock) return Values.ContainsKey(key);
		}

		public static void Save()
		{
			lock (s_Lock)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
				File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));
			}
		}
	}
}
