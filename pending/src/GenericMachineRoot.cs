public class GenericMachineRoot : SimpleMachineRoot
{
}
