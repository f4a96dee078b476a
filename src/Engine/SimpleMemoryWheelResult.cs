using System.Collections.Generic;

namespace Engine
{
    // A memory wheel turn: the slices selected now, and those eliminated (won) by the earlier turns of the round.
    public class SimpleMemoryWheelResult
    {
        public List<int> Selected { get; set; } = new List<int>();
        public List<int> PreviouslyEliminated { get; set; } = new List<int>();
    }
}
