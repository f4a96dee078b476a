/*
 * A config record with one settable string, its reward text.
 */
namespace Engine.Config
{
    public class AchievementGroupReward
    {
        public string RewardText { get; set; }
    }
}
