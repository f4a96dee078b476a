namespace Engine
{
	public class StickySymbolBuff : Buff
	{
	}
}
