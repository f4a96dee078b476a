public class SweepstakesEvent
{
}
