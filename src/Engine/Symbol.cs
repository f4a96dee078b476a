using System.Collections.Generic;

namespace Engine
{
    public class Symbol
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string ArtAsset { get; set; }
        public string HitSound { get; set; }
        // The clip a winning symbol plays, and who plays it ("reel": the reel animates it).
        public string MatchAnimation { get; set; }
        public string MatchAnimationType { get; set; }
        // The symbol a stuck copy of this one turns into when it clears.
        public string RespinAnimation { get; set; }
        public bool ConnectedSymbol { get; set; }
        // The symbols a wild stands in for; empty: every standard symbol.
        public List<string> Substitutes { get; set; }

        public bool IsWild()
        {
            return Type == "Wild" || Type == "HiddenWild";
        }

        public bool CanStandIn(Symbol other)
        {
            if (other == this)
            {
                return true;
            }
            if (!IsWild() || other == null || other.Type != "Standard")
            {
                return false;
            }
            return Substitutes == null || Substitutes.Count == 0 || Substitutes.Contains(other.Name);
        }
    }
}
