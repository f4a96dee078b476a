public class ShowRandomWildMultiplierOperation : MachineViewOperation
{
}
