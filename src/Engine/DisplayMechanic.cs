namespace Engine
{
	public class DisplayMechanic
	{
	}
}
