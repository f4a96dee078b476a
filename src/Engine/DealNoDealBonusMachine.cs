namespace Engine
{
	public class DealNoDealBonusMachine
	{
	}
}
