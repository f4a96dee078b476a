public class PurchaseCooldownCondition : Condition
{
}
