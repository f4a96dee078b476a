using System.Collections.Generic;
using System.IO;

namespace Engine
{
    // A pick bonus, from JSON: {"Name", "Items": [{"Name": "Credits", "Count": bet multiplier} or {"Name": "EndBonus"}, ...]}, one item under each pickable.
    public class PickRandomConfig : BonusBaseConfig
    {
        public PickRandomConfig()
        {
        }

        public PickRandomConfig(Stream stream)
        {
            Load(stream);
        }

        public List<Resource> Items { get; set; } = new List<Resource>();
    }
}
