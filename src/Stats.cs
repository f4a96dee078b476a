public class Stats
{
}
