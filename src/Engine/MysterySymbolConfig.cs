namespace Engine
{
	public class MysterySymbolConfig
	{
	}
}
