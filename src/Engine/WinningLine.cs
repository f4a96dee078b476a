namespace Engine
{
	public class WinningLine : Winning
	{
	}
}
