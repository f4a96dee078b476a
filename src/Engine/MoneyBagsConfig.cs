using System.Collections.Generic;
using System.IO;

namespace Engine
{
    // A money bags bonus, from JSON: {"Name", "NumPicks": offers that may be passed, "BagValues": [bet multiplier of each bag]}.
    public class MoneyBagsConfig : BonusBaseConfig
    {
        public MoneyBagsConfig()
        {
        }

        public MoneyBagsConfig(Stream stream)
        {
            Load(stream);
        }

        public int NumPicks { get; set; }
        public List<int> BagValues { get; set; } = new List<int>();
    }
}
