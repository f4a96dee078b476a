using System.IO;
using Newtonsoft.Json;

namespace Engine
{
    // What every bonus game's config has; each config reads its JSON ({"Name", "BetResource", "AutoSpin", ...}) into itself.
    public class BonusBaseConfig : MachineConfig
    {
        public string Name { get; set; }
        // Whether the machine hands on to the next one by itself after its turn (another bonus, or back to the reels).
        public bool AutoSpin { get; set; }

        protected void Load(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                JsonConvert.PopulateObject(reader.ReadToEnd(), this);
            }
        }
    }
}
