namespace Talvirio.Api.Requests
{
	public class GetTournamentLeaderboardRequest : ITalvirioRequest
	{
	}
}
