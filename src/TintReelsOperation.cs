public class TintReelsOperation : MachineViewOperation
{
}
