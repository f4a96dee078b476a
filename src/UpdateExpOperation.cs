public class UpdateExpOperation : MachineViewOperation
{
}
