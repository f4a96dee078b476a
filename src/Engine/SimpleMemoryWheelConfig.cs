using System.Collections.Generic;
using System.IO;

namespace Engine
{
    // A memory wheel bonus, from JSON: {"Name", "BetResource", "Payouts": [{"Text", "TextColor", "WedgeColor", "SliceSize", "BetMultiplier"}]}.
    public class SimpleMemoryWheelConfig : BonusBaseConfig
    {
        public SimpleMemoryWheelConfig()
        {
        }

        public SimpleMemoryWheelConfig(Stream stream)
        {
            Load(stream);
        }

        public List<SimpleMemoryWheelPayout> Payouts { get; set; } = new List<SimpleMemoryWheelPayout>();
    }
}
