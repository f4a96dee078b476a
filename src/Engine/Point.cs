namespace Engine
{
	public class Point
	{
	}
}
