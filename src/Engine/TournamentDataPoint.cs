/*
 * One score step, timed from the tournament start, with the score before and after it.
 */
using System;

namespace Engine
{
    public class TournamentDataPoint
    {
        public TimeSpan Time;
        public double StartScore;
        public double EndScore;

        /// <summary>
        /// MemberwiseClone is a full copy here, because every field is a value type.
        /// </summary>
        public TournamentDataPoint DeepCopy()
        {
            return (TournamentDataPoint)MemberwiseClone();
        }
    }
}
