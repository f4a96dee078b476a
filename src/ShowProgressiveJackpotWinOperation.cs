public class ShowProgressiveJackpotWinOperation : MachineViewOperation
{
}
