namespace Engine
{
	public class RespinData
	{
	}
}
