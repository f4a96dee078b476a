public class TimerEntry
{
}
