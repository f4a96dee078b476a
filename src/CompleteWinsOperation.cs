public class CompleteWinsOperation : MachineViewOperation
{
}
