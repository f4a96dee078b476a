/*
 * A tournament's pool amount and its opponents' run results.
 */
using System.Collections.Generic;

namespace Talvirio.Api.Responses
{
	public class GetTournamentLeaderboardResponse : ITalvirioResponse
	{
		public double Pool { get; set; }
		public List<TournamentRunResult> Opponents { get; set; }
	}
}
