public class LastPurchaseCondition : Condition
{
}
