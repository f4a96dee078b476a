using System.Collections.Generic;
using System.IO;

namespace Engine
{
    // A find-pair bonus, from JSON: {"Name", "Items": [{"Name": "Credits", "Count": bet multiplier, "Graphic"}]}; the board holds each item twice.
    public class FindPairConfig : BonusBaseConfig
    {
        public FindPairConfig()
        {
        }

        public FindPairConfig(Stream stream)
        {
            Load(stream);
        }

        public List<GraphicAndResource> Items { get; set; } = new List<GraphicAndResource>();
    }
}
