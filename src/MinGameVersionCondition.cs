public class MinGameVersionCondition : Condition
{
}
