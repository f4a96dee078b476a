public class PlayerLevelCondition : Condition
{
	public override bool IsValid() { return false; }

}
