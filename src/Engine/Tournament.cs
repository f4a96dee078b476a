/*
 * A user's state in one timed tournament: running score, bet and spin tallies, a recording of
 * score steps, and the opponents. The reward pool fills as the duration passes.
 */
using System;
using System.Collections.Generic;

namespace Engine
{
    public class Tournament
    {
        public double UserCurrentScore;
        public int UserSpinCount;
        public double UserTotalBet;
        public bool HasWonOneSpin;
        public List<TournamentDataPoint> UserRecording = new List<TournamentDataPoint>();
        public TimeSpan Duration;
        public DateTime StartTime;
        public int UserLevelAtTournamentStart;
        public List<TournamentEntrant> Opponents = new List<TournamentEntrant>();
        public double TotalRewardPool;

        public double CurrentRewardPool
        {
            get
            {
                // Elapsed is the fraction of Duration gone by, clamped to [0, 1]; a zero Duration
                // counts as fully elapsed. Example: pool 1000, halfway through, bets of 50 gives
                // floor(500 + 50) = 550.
                double elapsed = Duration.TotalSeconds > 0 ? (DateTime.UtcNow - StartTime).TotalSeconds / Duration.TotalSeconds : 1d;
                return Math.Floor(TotalRewardPool * Math.Max(0d, Math.Min(1d, elapsed)) + UserTotalBet);
            }
        }
    }
}
