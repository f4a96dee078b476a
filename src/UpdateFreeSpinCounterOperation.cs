public class UpdateFreeSpinCounterOperation : MachineViewOperation
{
}
