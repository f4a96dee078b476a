public class TenureCondition : Condition
{
}
