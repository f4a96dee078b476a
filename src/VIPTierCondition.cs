public class VIPTierCondition : Condition
{
	public override bool IsValid() { return false; }

}
