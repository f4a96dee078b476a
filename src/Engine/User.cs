using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Engine
{
	public class User
	{
		public const string CreditsResource = "Credits";
		public const string ExpResource = "Exp";

		public class ResetEntry
		{
		}

		public event Action<double, double> OnCreditsChanged;

		private Level level;

		public string UserID { get; set; }
		public string CurrentVersion { get; set; }
		public Dictionary<string, Resource> Resources { get; set; } = new Dictionary<string, Resource>();
		public HashSet<string> Flags { get; set; } = new HashSet<string>();
		public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
		public Dictionary<string, DateTime> Dates { get; set; } = new Dictionary<string, DateTime>();
		public int HighestGrantedLevel { get; set; } = 1;
		public double BetAmount { get; set; }
		public double BetMultiplier { get; set; } = 1;
		public BundleConfig LastBundleConfig { get; set; }

		[JsonIgnore]
		public double Credits
		{
			get { return GetResource(CreditsResource).Count; }
			set
			{
				Resource credits = GetResource(CreditsResource);
				double old = credits.Count;
				credits.Count = value;
				if (old != value && OnCreditsChanged != null)
				{
					OnCreditsChanged(old, value);
				}
			}
		}

		[JsonIgnore]
		public double Exp
		{
			get { return GetResource(ExpResource).Count; }
			set { GetResource(ExpResource).Count = value; }
		}

		[JsonIgnore]
		public Level Level
		{
			get
			{
				if (level == null)
				{
					UpdateLevel();
				}
				return level;
			}
		}

		public Resource GetResource(string name)
		{
			Resource resource;
			if (!Resources.TryGetValue(name, out resource))
			{
				resource = new Resource { Name = name, Count = 0 };
				Resources[name] = resource;
			}
			return resource;
		}

		public void SetResource(string name, double count)
		{
			if (name == CreditsResource)
			{
				Credits = count;
			}
			else
			{
				GetResource(name).Count = count;
			}
		}

		public void UpdateResource(Resource resource)
		{
			if (resource == null || string.IsNullOrEmpty(resource.Name))
			{
				return;
			}
			SetResource(resource.Name, GetResource(resource.Name).Count + resource.Count);
		}

		public void UpdateResources(IEnumerable<Resource> resources)
		{
			if (resources == null)
			{
				return;
			}
			foreach (Resource resource in resources)
			{
				UpdateResource(resource);
			}
		}

		public bool HasFlag(string flag)
		{
			return Flags.Contains(flag);
		}

		public void SetFlag(string flag)
		{
			Flags.Add(flag);
		}

		public void UnsetFlag(string flag)
		{
			Flags.Remove(flag);
		}

		public bool HasString(string key)
		{
			return Strings.ContainsKey(key);
		}

		public string GetString(string key)
		{
			string value;
			return Strings.TryGetValue(key, out value) ? value : null;
		}

		public void SetString(string key, string value)
		{
			Strings[key] = value;
		}

		public void UnsetString(string key)
		{
			Strings.Remove(key);
		}

		public DateTime? GetDate(string key)
		{
			DateTime value;
			return Dates.TryGetValue(key, out value) ? value : (DateTime?)null;
		}

		public void SetDate(string key, DateTime value)
		{
			Dates[key] = value;
		}

		public void UpdateLevel()
		{
			LevelWithPercentage current = GameConfig.Instance == null ? null : GameConfig.Instance.CalculateLevelForExp(Exp);
			level = current == null ? new Level { LevelNum = 1 } : current.Level;
		}

		// Brings Level up to the user's experience; true when it passed the highest level granted so far.
		// Unless silent (the levels were granted elsewhere, e.g. a synced save), each new level's credits are granted.
		public bool CheckLevelUp(bool silent)
		{
			UpdateLevel();
			if (Level.LevelNum <= HighestGrantedLevel)
			{
				return false;
			}
			if (!silent)
			{
				foreach (Level crossed in GameConfig.Instance.Levels)
				{
					if (crossed.LevelNum > HighestGrantedLevel && crossed.LevelNum <= Level.LevelNum)
					{
						Credits += crossed.CreditGrant;
					}
				}
			}
			HighestGrantedLevel = Level.LevelNum;
			return true;
		}

		public double GetExpRewardForSpin(double bet, double multiplier)
		{
			return bet * Level.ExpSpinMultiplier * multiplier;
		}
	}
}
