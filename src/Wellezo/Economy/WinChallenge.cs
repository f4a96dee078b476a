/*
 * Challenge built from config entries of Type "Win", with only the base fields.
 */
using System.Collections.Generic;

namespace Wellezo.Economy
{
	public class WinChallenge : Challenge
	{	
		public const string ConfigKey = "Win";
		
		public WinChallenge(Dictionary<string, object> value) : base(value) { }
	}
}
