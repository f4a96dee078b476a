public class ClearWildBurstVFXInstanceOperation : MachineViewOperation
{
}
