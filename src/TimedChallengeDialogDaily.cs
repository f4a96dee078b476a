public class TimedChallengeDialogDaily : DialogView
{
}
