/*
 * Identifies a tournament player by screen name and two ids.
 */
namespace Talvirio.Api.Requests
{
	public struct TournamentPlayerParams
	{
		public string ScreenName { get; set; }
		public string NetworkId { get; set; }
		public string GameUserId { get; set; }
	}
}
