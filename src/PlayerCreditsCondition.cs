public class PlayerCreditsCondition : Condition
{
}
