namespace Engine
{
	public class PickRandomResult
	{
	}
}
