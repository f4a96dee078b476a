public class ShowRacingReachedGoalOperation : MachineViewOperation
{
}
