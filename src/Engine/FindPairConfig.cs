namespace Engine
{
	public class FindPairConfig
	{
	}
}
