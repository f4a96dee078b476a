using System.Collections.Generic;

namespace Engine
{
    // The mystery symbol (SymbolName): all of it that lands turns into one of Substitutes, drawn evenly.
    public class MysterySymbolConfig
    {
        public string SymbolName { get; set; }
        public List<string> Substitutes { get; set; } = new List<string>();
    }
}
