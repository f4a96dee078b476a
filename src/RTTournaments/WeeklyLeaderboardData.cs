/*
 * The weekly leaderboard reply as Json.NET fills it, with a current and a last board. PlayerRank
 * stays -1 and Claims stays empty when the JSON omits them.
 */
using System;
using System.Collections.Generic;

namespace RTTournaments
{
	public class WeeklyLeaderboardData
	{
		public Leaderboard Current;
		public Leaderboard Last;

		public class Leaderboard
		{
			public int PlayerRank = -1;
			public long PlayerScore;
			public long JackpotPrize;
			public DateTime StartTime;
			public DateTime StopTime;
			public List<Claim> Claims = new List<Claim>();
		}

		public class Claim
		{
			public string Id;
			public long Amount;
		}
	}
}
