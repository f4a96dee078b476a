/*
 * A winning marked as a jackpot; it adds nothing to the base winning.
 */
namespace Engine
{
    public class WinningJackpot : Winning
    {
    }
}
