namespace Engine
{
	public class WinningScatter : Winning
	{
	}
}
