public class ShowReplayWinOperation : MachineViewOperation
{
}
