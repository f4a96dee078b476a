namespace Engine
{
	public class Winning
	{
	}
}
