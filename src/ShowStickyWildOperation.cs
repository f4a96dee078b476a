public class ShowStickyWildOperation : MachineViewOperation
{
}
