namespace Engine
{
	public class WildBurstDisplayMechanic : DisplayMechanic
	{
	}
}
