namespace Talvirio.Api.Responses
{
	public class TournamentPlayerResult
	{
	}
}
