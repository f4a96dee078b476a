public class SimpleSlowTeaseHype : SimpleHypeEffect
{
}
