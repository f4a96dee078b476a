namespace Engine
{
	public class Point2
	{
	}
}
