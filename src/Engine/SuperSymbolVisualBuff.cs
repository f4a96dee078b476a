namespace Engine
{
	public class SuperSymbolVisualBuff : Buff
	{
	}
}
