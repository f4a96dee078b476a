public class ShowWildBurstOperation : MachineViewOperation
{
}
