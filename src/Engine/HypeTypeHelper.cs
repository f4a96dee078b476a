using System;
using System.Collections.Generic;
using System.Linq;

namespace Engine
{
    public static class HypeTypeHelper
    {
        public static IEnumerable<HypeType> AllTypes()
        {
            // Returns every HypeType value in value order, which matches the declared order here.
            return Enum.GetValues(typeof(HypeType)).Cast<HypeType>();
        }
    }
}
