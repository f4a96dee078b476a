/*
 * A wheel slice paying BetMultiplier times the bet, or its JackpotType's jackpot.
 */
namespace Engine
{
    public class MegaWheelPayout : SpinningWheelSlice
    {
        public double BetMultiplier { get; set; }
        public string JackpotType { get; set; }
        public string WedgeColor { get; set; }
    }
}
