/*
 * A lobby card's settings: its name, size, level and VIP tier values, new and promo flags, a
 * mastery setting name, and filter tags, which start as an empty list.
 */
using System.Collections.Generic;

namespace Engine
{
    public class LobbyItem
    {
        public string Name { get; set; }
        public CardSize Size { get; set; }
        public int Level { get; set; }
        public int VIPTier { get; set; }
        public bool IsNew { get; set; }
        public bool IsPromoReleased { get; set; }
        public string MasterySettingName { get; set; }
        public List<string> Filters { get; set; } = new List<string>();
    }
}
