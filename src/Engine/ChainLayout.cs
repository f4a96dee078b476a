using System.Collections.Generic;
using System.Linq;

namespace Engine
{
	// The chains over the window: Grid[reel][row] chains on each cell.
	public class ChainLayout
	{
		public List<List<int>> Grid { get; set; } = new List<List<int>>();

		public int Width
		{
			get { return Grid.Count; }
		}

		public int Height
		{
			get { return Grid.Count == 0 ? 0 : Grid.Max(r => r.Count); }
		}

		public ChainLayout DeepCopy()
		{
			return new ChainLayout { Grid = Grid.Select(r => new List<int>(r)).ToList() };
		}
	}
}
