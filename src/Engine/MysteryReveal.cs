namespace Engine
{
	public class MysteryReveal
	{
	}
}
