/*
 * A winning that also records which progressive jackpot tier it hit.
 */
namespace Engine
{
    public class WinningProgressiveJackpot : Winning
    {
        public string JackPotTier { get; set; }
    }
}
