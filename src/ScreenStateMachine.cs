public class ScreenStateMachine
{
}
