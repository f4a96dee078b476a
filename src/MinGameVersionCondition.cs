public class MinGameVersionCondition : Condition
{
	public override bool IsValid() { return false; }

}
