/*
 * Challenge built from config entries of Type "Spin", with only the base fields.
 */
using System.Collections.Generic;

namespace Wellezo.Economy
{
	public class SpinChallenge : Challenge
	{	
		public const string ConfigKey = "Spin";
		
		public SpinChallenge(Dictionary<string, object> value) : base(value) { }
	}
}
