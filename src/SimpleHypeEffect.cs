public class SimpleHypeEffect
{
}
