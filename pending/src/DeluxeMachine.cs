public class DeluxeMachine : SimpleMachineView
{
}
