using System.Collections.Generic;
using System.IO;

namespace Engine
{
    // A pyramid progressive bonus, from JSON: {"Name", "Levels": [[{"Name": "Credits", "Count": bet multiplier} | {"Name": "MoveUp"} |
    // {"Name": "EndBonus"} | {"Name": "MiniJackpot" | "MajorJackpot" | "GrandJackpot"}, ...] per row, bottom row first]}.
    public class PyramidProgressiveConfig : BonusBaseConfig
    {
        public PyramidProgressiveConfig()
        {
        }

        public PyramidProgressiveConfig(Stream stream)
        {
            Load(stream);
        }

        public List<List<Resource>> Levels { get; set; } = new List<List<Resource>>();
    }
}
