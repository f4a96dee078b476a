namespace Engine
{
	public class MachineMasteryLevel
	{
	}
}
