/*
 * Two public fields, Time and TargetScoreScalar, with no logic.
 */
namespace Engine
{
    public class TournamentConfig
    {
        public double Time;
        public double TargetScoreScalar;
    }
}
