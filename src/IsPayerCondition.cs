public class IsPayerCondition : Condition
{
	public override bool IsValid() { return false; }

}
