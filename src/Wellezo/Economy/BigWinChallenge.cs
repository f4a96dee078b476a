/*
 * Challenge for Type "BigWin" entries, adding an optional threshold read from the same dictionary.
 */
using System.Collections.Generic;
using System;

namespace Wellezo.Economy
{
	public class BigWinChallenge : Challenge
	{	
		public const string ConfigKey = "BigWin";
		public double? BigWinThreshold;
		
		public BigWinChallenge(Dictionary<string, object> value) : base(value) 
		{
			// Stays null when the key is absent.
			BigWinThreshold = value.ContainsKey("BigWinThreshold") ? (double?)Convert.ToDouble(value["BigWinThreshold"]) : null;
		}
	}
}
