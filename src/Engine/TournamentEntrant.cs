/*
 * An opponent: who they are, their recorded run and the score they have reached along it.
 */
using System.Collections.Generic;

namespace Engine
{
    public class TournamentEntrant
    {
        public TournamentPlayer Player;
        public List<TournamentDataPoint> Recording;
        public double CurrentScore;
        public double VIPPoints;
    }
}
