/*
 * A list of weighted symbols under its own type; it adds no members.
 */
using System.Collections.Generic;

namespace Engine
{
    public class WeightedReelLayout : List<WeightedSymbol>
    {
    }
}
