namespace Engine
{
	public class HighRollerConfig
	{
	}
}
