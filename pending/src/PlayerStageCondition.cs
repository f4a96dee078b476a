public class PlayerStageCondition : Condition
{
}
