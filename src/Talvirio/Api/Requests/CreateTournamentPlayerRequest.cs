/*
 * Request that creates a tournament player; a 200 status maps to GetTournamentPlayerResponse.
 */
using System;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Talvirio.Api.Requests
{
	public class CreateTournamentPlayerRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>
		{
			{ 200, typeof(GetTournamentPlayerResponse) }
		};

		public TournamentPlayerParams TournamentPlayer { get; set; }
	}
}
