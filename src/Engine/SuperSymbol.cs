namespace Engine
{
    // A symbol that can land as one block of Size x Size cells (SlotConfig.SuperSymbols): with Chance on a spin (SuperSymbolFeature).
    public class SuperSymbol
    {
        public string Symbol { get; set; }
        public int Size { get; set; }
        public double Chance { get; set; }
    }
}
