namespace Engine
{
	public class Buff
	{
	}
}
