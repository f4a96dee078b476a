namespace Engine
{
	public class PachinkoBonusMachine
	{
	}
}
