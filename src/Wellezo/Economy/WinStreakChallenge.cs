/*
 * Challenge for Type "WinStreak", adding a required StreakLength; a missing key throws during
 * construction.
 */
using System.Collections.Generic;
using System;

namespace Wellezo.Economy
{
	public class WinStreakChallenge : Challenge
	{	
		public const string ConfigKey = "WinStreak";
		public int StreakLength;
		
		public WinStreakChallenge(Dictionary<string, object> value) : base(value) 
		{
			StreakLength = Convert.ToInt32(value["StreakLength"]);
		}
	}
}
