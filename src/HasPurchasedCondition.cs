public class HasPurchasedCondition : Condition
{
	public override bool IsValid() { return false; }

}
