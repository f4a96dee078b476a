namespace Talvirio.Api.Responses
{
	public class GetTournamentPlayerResponse : ITalvirioResponse
	{
	}
}
