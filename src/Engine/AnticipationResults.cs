using System.Collections.Generic;

namespace Engine
{
    public class AnticipationResults
    {
        // The reels that spin longer because the symbols on the reels before them may still complete a trigger.
        public List<int> Reels { get; set; } = new List<int>();
        public List<Point2> Symbols { get; set; } = new List<Point2>();
        public List<SuperSymbolAnticipation> SuperSymbols { get; set; } = new List<SuperSymbolAnticipation>();
        public int RequiredSymbolCountForVFX { get; set; }
        public string HitSound { get; set; }

        public class SuperSymbolAnticipation
        {
            public int ReelIndex { get; set; }
            public int Size { get; set; }
        }
    }
}
