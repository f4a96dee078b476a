namespace Engine
{
    // A contender of the race: how far it is, its last move, and the head start it was given.
    public class RacingContender
    {
        public float CurrentDistance { get; set; }
        public float CurrentMoveAmount { get; set; }
        public float DistanceAdvantage { get; set; }
    }
}
