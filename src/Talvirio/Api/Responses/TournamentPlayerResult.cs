/*
 * One tournament player's screen name, network id and game user id, as the server returns them.
 */
namespace Talvirio.Api.Responses
{
	public class TournamentPlayerResult
	{
		public string ScreenName { get; set; }
		public string NetworkId { get; set; }
		public string GameUserId { get; set; }
	}
}
