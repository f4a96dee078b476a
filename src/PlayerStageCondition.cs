public class PlayerStageCondition : Condition
{
	public override bool IsValid() { return false; }

}
