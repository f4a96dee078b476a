namespace Talvirio.Api.Responses
{
	public class TournamentRunResult
	{
	}
}
