namespace Engine
{
	public class SuperStackDisplayMechanic : DisplayMechanic
	{
	}
}
