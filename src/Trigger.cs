public class Trigger
{
}
