namespace Engine
{
	public class GraphicAndResource
	{
	}
}
