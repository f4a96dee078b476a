namespace Engine
{
	public class SymbolWithPosition
	{
	}
}
