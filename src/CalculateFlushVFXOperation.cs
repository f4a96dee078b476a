public class CalculateFlushVFXOperation : MachineViewOperation
{
}
