public class ExperimentCondition : Condition
{
}
