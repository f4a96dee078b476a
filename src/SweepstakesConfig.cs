public class SweepstakesConfig
{
}
