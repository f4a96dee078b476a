/*
 * A StickySymbolBuff subtype that adds no members of its own.
 */
namespace Engine
{
    public class MeltingStickySymbolBuff : StickySymbolBuff
    {
    }
}
