using System.Collections.Generic;
using System.IO;

namespace Engine
{
    // The config of a game that plays several single-line machines together, from JSON:
    // {"Name", "Machines": [the name of each machine's single-line config]}.
    public class MultiMachineConfig : BonusBaseConfig
    {
        public MultiMachineConfig(Stream stream)
        {
            Load(stream);
        }

        public List<string> Machines { get; set; } = new List<string>();
    }
}
