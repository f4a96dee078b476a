using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Engine
{
    // A triple wheel bonus, from JSON: {"Name", "TickersCount": tickers the player picks, "Tickers": [wheel name of each ticker],
    // "Payouts": {"WheelLayoutGreen" | "WheelLayoutYellow" | "WheelLayoutRed": [wheel slices, as the mega wheel's]}}.
    // Green and red pay their slice's bet multiplier; yellow multiplies their sum.
    public class TripleWheelConfig : BonusBaseConfig
    {
        public TripleWheelConfig()
        {
        }

        public TripleWheelConfig(Stream stream)
        {
            Load(stream);
        }

        public int TickersCount { get; set; }
        public List<string> Tickers { get; set; } = new List<string>();
        public Dictionary<string, List<MegaWheelPayout>> Payouts { get; set; } = new Dictionary<string, List<MegaWheelPayout>>();

        public static TripleWheelConfig FromFile(Stream stream)
        {
            return new TripleWheelConfig(stream);
        }

        public bool HasJackpot()
        {
            return Payouts.Values.Any(wheel => wheel.Any(p => !string.IsNullOrEmpty(p.JackpotType)));
        }
    }
}
