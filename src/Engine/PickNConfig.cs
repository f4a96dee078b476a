using System.Collections.Generic;
using System.IO;

namespace Engine
{
    // A pick-one-of-N bonus, from JSON: {"Name", "BetResource", "MinJumps", "MaxJumps": how long the selection runs on screen,
    // "Picks": [{"Name": resource, "Count"}, ...]: one of them is drawn and granted, e.g. the bet resource of another bonus machine}.
    public class PickNConfig : BonusBaseConfig
    {
        public PickNConfig()
        {
        }

        public PickNConfig(Stream stream)
        {
            Load(stream);
        }

        public int MinJumps { get; set; }
        public int MaxJumps { get; set; }
        public List<Resource> Picks { get; set; } = new List<Resource>();
    }
}
