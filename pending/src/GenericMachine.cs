public class GenericMachine : SimpleMachineView
{
}
