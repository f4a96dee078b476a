namespace Engine.Config
{
	public class MachineBet
	{
	}
}
