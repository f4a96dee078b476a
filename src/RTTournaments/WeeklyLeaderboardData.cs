namespace RTTournaments
{
	public class WeeklyLeaderboardData
	{
	}
}
