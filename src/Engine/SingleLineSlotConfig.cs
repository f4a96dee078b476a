namespace Engine
{
	public class SingleLineSlotConfig : SlotConfig
	{
	}
}
