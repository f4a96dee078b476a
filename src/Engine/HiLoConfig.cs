namespace Engine
{
	public class HiLoConfig
	{
	}
}
