/*
 * Challenge for Type "CollectHourly"; it replaces any configured machines and min bets with an
 * empty array and a single 0.
 */
using System.Collections.Generic;

namespace Wellezo.Economy
{
	public class CollectHourlyChallenge : Challenge
	{	
		public const string ConfigKey = "CollectHourly";
		
		public CollectHourlyChallenge(Dictionary<string, object> value) : base(value) 
		{
			TargetMachines = new string[0];
			MinBets = new List<double>{0};
		}
	}
}
