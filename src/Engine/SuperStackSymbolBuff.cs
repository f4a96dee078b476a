/*
 * A sticky symbol buff subtype that adds no members.
 */
namespace Engine
{
    public class SuperStackSymbolBuff : StickySymbolBuff
    {
    }
}
