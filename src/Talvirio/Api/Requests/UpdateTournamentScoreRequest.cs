/*
 * Reports a finished tournament run: player, level, final score, spend and spins, run data and VIP
 * points; a 200 status maps to TournamentRunResult.
 */
using System;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Talvirio.Api.Requests
{
	public class UpdateTournamentScoreRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>
		{
			{ 200, typeof(TournamentRunResult) }
		};

		public TournamentPlayerParams TournamentPlayer { get; set; }
		public int Level { get; set; }
		public double FinalScore { get; set; }
		public double FinalSpend { get; set; }
		public int FinalSpins { get; set; }
		public string RunData { get; set; }
		public double VipPoints { get; set; }
	}
}
