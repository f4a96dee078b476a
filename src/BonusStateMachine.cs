public class BonusStateMachine : ScreenStateMachine
{
}
