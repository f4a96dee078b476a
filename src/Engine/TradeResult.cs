/*
 * A Winning subtype that adds no members of its own.
 */
namespace Engine
{
    public class TradeResult : Winning
    {
    }
}
