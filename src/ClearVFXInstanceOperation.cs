public class ClearVFXInstanceOperation : MachineViewOperation
{
}
