public class StopAllReelsOperation : MachineViewOperation
{
}
