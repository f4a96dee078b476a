public class SweepstakesMananger
{
}
