public class SlidingSymbolOperation : MachineViewOperation
{
}
