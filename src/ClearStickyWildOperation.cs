public class ClearStickyWildOperation : MachineViewOperation
{
}
