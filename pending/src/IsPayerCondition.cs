public class IsPayerCondition : Condition
{
}
