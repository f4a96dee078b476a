public class SlotsStateMachine : ScreenStateMachine
{
}
