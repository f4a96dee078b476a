/*
 * Challenge built from config entries of Type "Bet", with only the base fields.
 */
using System.Collections.Generic;

namespace Wellezo.Economy
{
	public class BetChallenge : Challenge
	{	
		public const string ConfigKey = "Bet";
		
		public BetChallenge(Dictionary<string, object> value) : base(value) { }
	}
}
