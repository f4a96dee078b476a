public class HasPurchasedCondition : Condition
{
}
