namespace Engine
{
	public class MoneyBagsBonusMachine
	{
	}
}
