public class GameStateMachine
{
}
