namespace Talvirio.Api.Requests
{
	public class CreateTournamentPlayerRequest : ITalvirioRequest
	{
	}
}
