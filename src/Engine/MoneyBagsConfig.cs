namespace Engine
{
	public class MoneyBagsConfig
	{
	}
}
