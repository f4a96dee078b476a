namespace Engine
{
	public class Tournament
	{
	}
}
