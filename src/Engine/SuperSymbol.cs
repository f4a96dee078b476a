namespace Engine
{
	// A symbol that can land as one block of Size x Size cells (SlotConfig.SuperSymbols).
	public class SuperSymbol
	{
		public int Size { get; set; }
	}
}
