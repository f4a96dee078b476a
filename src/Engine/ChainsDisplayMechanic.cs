namespace Engine
{
	public class ChainsDisplayMechanic : DisplayMechanic
	{
	}
}
