namespace Engine
{
	public class SuperStackVisualBuff : Buff
	{
	}
}
