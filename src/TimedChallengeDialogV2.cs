public class TimedChallengeDialogV2 : DialogView
{
}
