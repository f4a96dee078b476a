namespace Engine
{
	public class GameConfig
	{
	}
}
