/*
 * A reward type name paired with its weight, which defaults to 0.
 */
namespace Engine
{
    public class WheelReward
    {
        public string RewardType { get; set; }
        public double Weight { get; set; }
    }
}
