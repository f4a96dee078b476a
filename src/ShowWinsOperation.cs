public class ShowWinsOperation : MachineViewOperation
{
}
