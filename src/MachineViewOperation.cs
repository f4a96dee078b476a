public class MachineViewOperation : MachineOperation
{
}
