public class LeadersSummaryDialog : DialogView
{
}
