public class ShowProgressiveJackpotWinDialogOperation : MachineViewOperation
{
}
