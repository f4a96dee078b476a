public class HideWinsOperation : MachineViewOperation
{
}
