public class TimedChallengeDialog : DialogView
{
}
