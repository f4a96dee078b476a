public class PlayerSessionStartCreditsCondition : Condition
{
	public override bool IsValid() { return false; }

}
