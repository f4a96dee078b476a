public class MachineOperationQueue
{
}
