public class PlayerCreditsCondition : Condition
{
	public override bool IsValid() { return false; }

}
