public class VIPTierCondition : Condition
{
}
