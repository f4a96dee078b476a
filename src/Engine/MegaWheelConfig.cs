/*
 * Holds a mega wheel's slices read from JSON, and names the user resources from which
 * MegaWheelBonusMachine reads the wheel multiplier and the total spin count.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Engine
{
    // A mega wheel bonus, read from JSON: {"Name", "BetResource", "AutoSpin", "Payouts": [{"Text", "TextColor", "WedgeColor", "SliceSize", "BetMultiplier", "JackpotType"}]}.
    public class MegaWheelConfig : BonusBaseConfig
    {
        /// <summary>
        /// The machine reads this resource's count as at least 1, so a count of 0 gives x1.
        /// </summary>
        public const string WHEEL_MULTIPLIER_RESOURCE_NAME = "MegaWheelMultiplier";
        public const string WHEEL_TOTAL_SPIN_RESOURCE_NAME = "MegaWheelTotalSpins";

        public List<MegaWheelPayout> Payouts { get; set; } = new List<MegaWheelPayout>();

        /// <summary>
        /// Reads the whole stream and disposes it with the reader; a JSON null yields null.
        /// </summary>
        public static MegaWheelConfig FromFile(Stream stream)
        {
            using (StreamReader reader = new StreamReader(stream))
            {
                return JsonConvert.DeserializeObject<MegaWheelConfig>(reader.ReadToEnd());
            }
        }

        /// <summary>
        /// True when any slice names a jackpot type; no slices gives false.
        /// </summary>
        public bool HasJackpot()
        {
            return Payouts.Any(p => !string.IsNullOrEmpty(p.JackpotType));
        }
    }
}
