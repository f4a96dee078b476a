public class DownTimeCondition : Condition
{
	public enum DownTimeType
	{
		Challenge,
		Event
	}
}
