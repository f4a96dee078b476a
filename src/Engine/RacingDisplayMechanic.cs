namespace Engine
{
	public class RacingDisplayMechanic : DisplayMechanic
	{
	}
}
