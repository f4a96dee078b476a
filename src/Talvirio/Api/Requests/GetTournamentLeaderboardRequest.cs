/*
 * Request with no body fields; a 200 status maps to the leaderboard response.
 */
using System;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Talvirio.Api.Requests
{
	public class GetTournamentLeaderboardRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>
		{
			{ 200, typeof(GetTournamentLeaderboardResponse) }
		};
	}
}
