/*
 * Challenge for Type "LoseStreak", adding a required StreakLength; a missing key throws during
 * construction.
 */
using System.Collections.Generic;
using System;

namespace Wellezo.Economy
{
	public class LoseStreakChallenge : Challenge
	{	
		public const string ConfigKey = "LoseStreak";
		public int StreakLength;
		
		public LoseStreakChallenge(Dictionary<string, object> value) : base(value) 
		{
			StreakLength = Convert.ToInt32(value["StreakLength"]);
		}
	}
}
