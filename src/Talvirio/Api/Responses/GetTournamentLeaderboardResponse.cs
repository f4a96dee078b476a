namespace Talvirio.Api.Responses
{
	public class GetTournamentLeaderboardResponse : ITalvirioResponse
	{
	}
}
