namespace Engine
{
	public class PickRandomConfig
	{
	}
}
