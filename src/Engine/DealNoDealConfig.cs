using System.IO;

namespace Engine
{
    // A deal-or-no-deal bonus, from JSON: {"Name", "NumPicks": offers that may be passed, "MinOffer", "MaxOffer": bet multipliers}.
    public class DealNoDealConfig : BonusBaseConfig
    {
        public DealNoDealConfig()
        {
        }

        public DealNoDealConfig(Stream stream)
        {
            Load(stream);
        }

        public int NumPicks { get; set; }
        public double MinOffer { get; set; }
        public double MaxOffer { get; set; }
    }
}
