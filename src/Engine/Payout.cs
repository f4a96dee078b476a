namespace Engine
{
	public class Payout
	{
	}
}
