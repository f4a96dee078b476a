using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Engine
{
    // What every machine's config has. A config whose JSON names a "Type" is a bonus/feature machine's: Engine.<Type>Config.
    public class MachineConfig
    {
        public const string MACHINE_TYPE_FREE_SPIN = "FreeSpin";
        public const string MACHINE_TYPE_BONUS = "Bonus";

        // What a spin costs: Credits (the bet), or one of another resource (e.g. FreeSpin).
        public string BetResource { get; set; } = "Credits";

        public static string PeekType(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8, true, 1024, true))
            {
                JObject config = JObject.Parse(reader.ReadToEnd());
                return (string)config["Type"];
            }
        }

        public static MachineConfig CreateBonusConfigBasedOnType(string type, Stream stream)
        {
            Type configType = Type.GetType("Engine." + type + "Config") ?? Type.GetType("Engine." + type);
            if (configType == null || !typeof(MachineConfig).IsAssignableFrom(configType))
            {
                return null;
            }
            if (configType.GetConstructor(new[] { typeof(Stream) }) != null)
            {
                return (MachineConfig)Activator.CreateInstance(configType, stream);
            }
            using (StreamReader reader = new StreamReader(stream))
            {
                return (MachineConfig)JsonConvert.DeserializeObject(reader.ReadToEnd(), configType);
            }
        }
    }
}
