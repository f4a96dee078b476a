public class VIPRangeCondition : Condition
{
}
