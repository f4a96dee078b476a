namespace Engine
{
	public class Quest
	{
	}
}
