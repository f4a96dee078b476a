namespace Assets.SlotMachineLogic
{
	public class DialogManager
	{
	}
}
