namespace Talvirio.Api.Requests
{
	public class UpdateTournamentScoreRequest : ITalvirioRequest
	{
	}
}
