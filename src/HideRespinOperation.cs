public class HideRespinOperation : MachineViewOperation
{
}
