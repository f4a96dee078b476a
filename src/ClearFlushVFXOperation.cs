public class ClearFlushVFXOperation : MachineViewOperation
{
}
