public class MinLapsedPeriodCondition : Condition
{
	public override bool IsValid() { return false; }

}
