namespace Engine
{
	public interface ISlotMachine
	{
	}
}
