namespace Engine
{
	public class Bet
	{
	}
}
