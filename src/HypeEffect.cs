public class HypeEffect
{
}
