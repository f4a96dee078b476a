/*
 * A symbol and its size, plus reel indices to exclude; the exclusion list starts empty.
 */
using System.Collections.Generic;
using Engine;

public class FlushVFXConfig
{
	public Symbol Symbol { get; set; }
	public int Height { get; set; }
	public int Width { get; set; }
	public List<int> ExcludedReels { get; set; } = new List<int>();
}
