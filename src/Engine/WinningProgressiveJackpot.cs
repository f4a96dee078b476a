namespace Engine
{
	public class WinningProgressiveJackpot : Winning
	{
	}
}
