public class PurchaseCooldownCondition : Condition
{
	public override bool IsValid() { return false; }

}
