namespace Engine
{
	public class RandomWildMultiplierDisplayMechanic : DisplayMechanic
	{
	}
}
