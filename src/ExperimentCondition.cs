public class ExperimentCondition : Condition
{
	public override bool IsValid() { return false; }

}
