namespace Engine
{
	public class Resource
	{
	}
}
