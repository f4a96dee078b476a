namespace Engine
{
	public class WeightedSymbol
	{
	}
}
