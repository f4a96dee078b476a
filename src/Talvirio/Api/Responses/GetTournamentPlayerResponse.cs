/*
 * Wraps the tournament player result returned by the server.
 */
namespace Talvirio.Api.Responses
{
	public class GetTournamentPlayerResponse : ITalvirioResponse
	{
		public TournamentPlayerResult TournamentPlayer { get; set; }
	}
}
