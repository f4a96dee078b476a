public class SpinResultCondition
{
}
