namespace Engine
{
	public class SuperSymbol
	{
	}
}
