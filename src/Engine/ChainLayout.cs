using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    // The chains on the reels: Grid[reel][row] holds how many chains still bind that cell.
    public class ChainLayout
    {
        public List<List<int>> Grid { get; set; } = new List<List<int>>();

        public int Width
        {
            get { return Grid.Count; }
        }

        public int Height
        {
            get { return Grid.Count == 0 ? 0 : Grid[0].Count; }
        }

        public ChainLayout DeepCopy()
        {
            return new ChainLayout { Grid = Grid.Select(reel => new List<int>(reel)).ToList() };
        }
    }
}
