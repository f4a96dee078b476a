public class AutoSpinSlotsStateMachine : SlotsStateMachine
{
}
