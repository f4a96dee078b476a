namespace Engine
{
	public class HypeHint
	{
	}
}
