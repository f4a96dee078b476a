public class SpinAllReelsOperation : MachineViewOperation
{
}
