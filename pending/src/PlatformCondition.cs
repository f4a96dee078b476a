public class PlatformCondition : Condition
{
}
