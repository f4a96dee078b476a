using System.Collections.Generic;
using System.IO;

namespace Engine
{
    // A hi-lo bonus, from JSON: {"Name", "WinTable": [bet multiplier reached after 0, 1, 2... right guesses]}.
    public class HiLoConfig : BonusBaseConfig
    {
        public HiLoConfig()
        {
        }

        public HiLoConfig(Stream stream)
        {
            Load(stream);
        }

        public List<double> WinTable { get; set; } = new List<double>();
    }
}
