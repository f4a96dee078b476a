namespace Talvirio.Api.Requests
{
	public class GetTournamentPlayerRequest : ITalvirioRequest
	{
	}
}
