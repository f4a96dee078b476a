namespace Engine
{
	public class ChainLayout
	{
	}
}
