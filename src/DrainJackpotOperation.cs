public class DrainJackpotOperation : MachineViewOperation
{
}
