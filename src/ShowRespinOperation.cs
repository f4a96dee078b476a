public class ShowRespinOperation : MachineViewOperation
{
}
