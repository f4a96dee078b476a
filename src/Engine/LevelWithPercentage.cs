/*
 * Pairs a Level with a float percent; neither starts set.
 */
namespace Engine
{
    public class LevelWithPercentage
    {
        public Level Level { get; set; }
        public float Percent { get; set; }
    }
}
