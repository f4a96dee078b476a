/*
 * A bet that holds only its amount.
 */
namespace Engine
{
    public class Bet
    {
        public double BetAmount { get; set; }
    }
}
