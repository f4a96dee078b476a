/*
 * A Payout subtype; WinningLine matches its symbols anywhere along the line.
 */
namespace Engine
{
    public class UnorderedLinePayout : Payout
    {
    }
}
