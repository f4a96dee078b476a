namespace Engine
{
	public class DealNoDealConfig
	{
	}
}
