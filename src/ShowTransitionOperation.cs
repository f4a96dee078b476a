public class ShowTransitionOperation : MachineOperation
{
}
