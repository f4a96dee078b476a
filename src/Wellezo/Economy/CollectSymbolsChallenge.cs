/*
 * Challenge for Type "CollectSymbols", adding a required comma-separated symbol list and an
 * optional win-only flag.
 */
using System.Collections.Generic;
using System;

namespace Wellezo.Economy
{
	public class CollectSymbolsChallenge :Challenge
	{	
		public const string ConfigKey = "CollectSymbols";
		public string[] Symbols;
		public bool OnlyOnWin;
		
		public CollectSymbolsChallenge (Dictionary<string, object> value) : base(value) 
		{
			// A missing Symbol key throws; entries are split on commas without trimming.
			Symbols = (value["Symbol"] as string).Split(',');
			OnlyOnWin = value.ContainsKey("OnlyOnWin") ? value["OnlyOnWin"] as bool? ?? false : false;
		}
	}
}
