using System.Collections.Generic;
using System.IO;

namespace Engine
{
    // A pachinko bonus, from JSON: {"Name", "BallCount", "ExpireMultiplier": credits (times the bet) of a ball that never lands,
    // "Buckets": [{"Name", "Count": multiplier, "Reward": "Credits" (times the bet) or another resource}]}.
    public class PachinkoConfig : BonusBaseConfig
    {
        public PachinkoConfig()
        {
        }

        public PachinkoConfig(Stream stream)
        {
            Load(stream);
        }

        public int BallCount { get; set; } = 10;
        public double ExpireMultiplier { get; set; }
        public List<Bucket> Buckets { get; set; } = new List<Bucket>();

        public class Bucket
        {
            public string Name { get; set; }
            public string Reward { get; set; } = "Credits";
            public double Count { get; set; }
        }
    }
}
