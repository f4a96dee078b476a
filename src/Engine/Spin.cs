namespace Engine
{
	public class Spin
	{
	}
}
