public class WaitForSelectionOperation : MachineOperation
{
}
