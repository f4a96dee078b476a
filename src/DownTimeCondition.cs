public class DownTimeCondition : Condition
{
	public override bool IsValid() { return false; }

	public enum DownTimeType
	{
		Challenge,
		Event
	}
}
