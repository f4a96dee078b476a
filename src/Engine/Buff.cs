namespace Engine
{
    // An effect on a machine that lasts a number of spins (see BuffManager), kept per machine and bet resource.
    public class Buff
    {
        public string MachineName { get; set; }
        public string BetResource { get; set; }
        public int TotalTurns { get; set; }
        public int TurnsRemaining { get; set; }
    }
}
