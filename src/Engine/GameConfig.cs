using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace Engine
{
	public class GameConfig
	{
		public static GameConfig Instance { get; set; }

		public GameConfig()
		{
		}

		public GameConfig(Stream stream)
		{
			using (StreamReader reader = new StreamReader(stream))
			{
				JsonConvert.PopulateObject(reader.ReadToEnd(), this);
			}
		}

		public ConfigVariants<List<Level>> LevelVariants { get; set; } = new ConfigVariants<List<Level>>();

		[JsonIgnore]
		public List<Level> Levels
		{
			get { return LevelVariants.Current ?? new List<Level>(); }
		}

		public void SetLevelVariant(int variant)
		{
			LevelVariants.SetVariant(variant);
		}

		public Level HighestLevel()
		{
			Level highest = null;
			foreach (Level level in Levels)
			{
				if (highest == null || level.LevelNum > highest.LevelNum)
				{
					highest = level;
				}
			}
			return highest;
		}

		public LevelWithPercentage CalculateLevelForExp(double exp)
		{
			Level current = null;
			Level next = null;
			foreach (Level level in Levels)
			{
				if (level.RequiredExp <= exp)
				{
					if (current == null || level.LevelNum > current.LevelNum)
					{
						current = level;
					}
				}
				else if (next == null || level.LevelNum < next.LevelNum)
				{
					next = level;
				}
			}
			if (current == null)
			{
				current = next ?? new Level { LevelNum = 1 };
				return new LevelWithPercentage { Level = current, Percent = 0 };
			}
			float percent = next == null ? 1f : (float)((exp - current.RequiredExp) / (next.RequiredExp - current.RequiredExp));
			return new LevelWithPercentage { Level = current, Percent = percent };
		}
	}
}
