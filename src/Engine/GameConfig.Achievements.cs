using System.Collections.Generic;
using Newtonsoft.Json;

namespace Engine
{
	public partial class GameConfig
	{
		public ConfigVariants<List<Achievement>> AchievementVariants { get; set; } = new ConfigVariants<List<Achievement>>();

		[JsonIgnore]
		public List<Achievement> Achievements
		{
			get { return AchievementVariants.Current ?? new List<Achievement>(); }
		}

		// The achievements of a group that the user has still to complete.
		public List<Achievement> GetActiveAchievements(User user, int group)
		{
			return Achievements.FindAll(a => a.Group == group && !a.IsComplete(user));
		}
	}
}
