namespace Talvirio.Api.Requests
{
	public struct TournamentPlayerParams
	{
	}
}
