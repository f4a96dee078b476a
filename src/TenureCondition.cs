public class TenureCondition : Condition
{
	public override bool IsValid() { return false; }

}
