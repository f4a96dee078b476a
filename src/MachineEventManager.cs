public class MachineEventManager
{
}
