public class MinLapsedPeriodCondition : Condition
{
}
