/*
 * Plain data records for symbol swaps: a source index mapped to a target with optional overrides,
 * and a sticky swap's source with its symbol.
 */
using UnityEngine;

using Engine;

public class SwappedIndex
{
    public int      Source;
    public int      Target;

    public Symbol   SymbolOverride = null;
    public int      SubPartOverride = 0;
    public int      TotalPartsOverride = 0;
    public int      DimensionPartsOverride = 0;
}

public class StickySwappedIndex
{
    public int      Source = 0;
    public Symbol   SwappedSymbol = null;
}
