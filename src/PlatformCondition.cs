public class PlatformCondition : Condition
{
	public override bool IsValid() { return false; }

}
