public class WaitOperation : MachineOperation
{
}
