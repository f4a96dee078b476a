namespace Engine
{
	public static class HypeTypeHelper
	{
	}
}
