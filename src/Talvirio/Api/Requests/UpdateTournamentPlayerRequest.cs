namespace Talvirio.Api.Requests
{
	public class UpdateTournamentPlayerRequest : ITalvirioRequest
	{
	}
}
