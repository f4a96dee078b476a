public class MachineEventMetadata
{
}
