public class ShowStandardWinOperation : MachineViewOperation
{
}
