namespace Engine
{
	public class SlotConfig
	{
	}
}
