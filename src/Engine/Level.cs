namespace Engine
{
	public class Level
	{
	}
}
