namespace Engine
{
	// A symbol that lands as one block of Size reels by Size rows ("SuperSymbols": [{"Symbol", "Size"}]).
	public class SuperSymbol
	{
		public string Symbol { get; set; }
		public int Size { get; set; } = 2;
	}
}
