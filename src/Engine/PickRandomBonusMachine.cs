namespace Engine
{
	public class PickRandomBonusMachine
	{
	}
}
