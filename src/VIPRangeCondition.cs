public class VIPRangeCondition : Condition
{
	public override bool IsValid() { return false; }

}
