/*
 * Chance values keyed by hype type; the map starts out null.
 */
using System.Collections.Generic;

namespace Engine
{
    public class HypeHint
    {
        public Dictionary<HypeType, double> ChanceMap;
    }
}
