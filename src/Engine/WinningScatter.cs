/*
 * A winning carrying the symbols involved and the matched grid points.
 */
using System.Collections.Generic;

namespace Engine
{
    public class WinningScatter : Winning
    {
        public List<SymbolWithPosition> Symbols { get; set; }
        public List<Point2> Matches { get; set; }
    }
}
