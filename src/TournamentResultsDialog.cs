public class TournamentResultsDialog : DialogView
{
}
