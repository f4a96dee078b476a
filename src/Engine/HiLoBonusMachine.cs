namespace Engine
{
	public class HiLoBonusMachine
	{
	}
}
