/*
 * Challenge built from config entries of Type "Winnings", with only the base fields.
 */
using System.Collections.Generic;

namespace Wellezo.Economy
{
	public class WinningsChallenge : Challenge
	{	
		public const string ConfigKey = "Winnings";
		
		public WinningsChallenge(Dictionary<string, object> value) : base(value) { }
	}
}
