public class ShowReplayOperation : MachineViewOperation
{
}
