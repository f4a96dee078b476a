namespace Engine
{
	public class Payline
	{
	}
}
