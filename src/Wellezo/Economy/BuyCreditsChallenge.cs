/*
 * Challenge built from config entries of Type "BuyCredits", with only the base fields.
 */
using System.Collections.Generic;

namespace Wellezo.Economy
{
	public class BuyCreditsChallenge: Challenge
	{
		public const string ConfigKey = "BuyCredits";
	
		public BuyCreditsChallenge (Dictionary<string, object> value) : base(value)
		{
		}
	}
}
