public class ShowRacingOperation : MachineViewOperation
{
}
