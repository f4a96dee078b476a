/*
 * Shows the player's rank and score on the current and the last weekly leaderboard, and closes
 * when OK is clicked.
 */
using RTTournaments;

public class LeadersSummaryDialog : DialogView
{
	public tk2dUIItem OKButton;
	public tk2dTextMesh CurrentRankText;
	public tk2dTextMesh CurrentScoreText;
	public tk2dTextMesh LastRankText;
	public tk2dTextMesh LastScoreText;

	public void Init(WeeklyLeaderboardData data)
	{
		Show(data.Current, CurrentRankText, CurrentScoreText);
		Show(data.Last, LastRankText, LastScoreText);
		if (OKButton != null)
		{
			OKButton.OnClick += Close;
		}
	}

	private static void Show(WeeklyLeaderboardData.Leaderboard board, tk2dTextMesh rank, tk2dTextMesh score)
	{
		// PlayerRank counts from zero, so 0 shows as 1. A missing board or a negative rank shows
		// dashes, and a missing board also shows dashes for the score.
		TournamentPlayerCard.SetText(rank, board == null || board.PlayerRank < 0 ? "---" : string.Format("{0:n0}", board.PlayerRank + 1));
		TournamentPlayerCard.SetText(score, board == null ? "---" : string.Format("{0:n0}", board.PlayerScore));
	}
}
