/*
 * A symbol with its grid position, height and width. The constructor sets all values, and they are
 * read-only afterwards.
 */
using Engine;

public class FlushSpawnDatum
{
	public FlushSpawnDatum(Symbol symbol, int x, int y, int height, int width)
	{
		Symbol = symbol;
		X = x;
		Y = y;
		Height = height;
		Width = width;
	}

	public Symbol Symbol { get; private set; }
	public int X { get; private set; }
	public int Y { get; private set; }
	public int Height { get; private set; }
	public int Width { get; private set; }
}
