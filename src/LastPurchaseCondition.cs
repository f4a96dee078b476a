public class LastPurchaseCondition : Condition
{
	public override bool IsValid() { return false; }

}
