/*
 * Sends spend, level, VIP tier, churn probability and median wallet, the same values
 * NetworkGameData holds; a 200 status maps to RocketNetworkResponse.
 */
using System;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Talvirio.Api.Requests
{
	public class RocketSaveRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>
		{
			{ 200, typeof(RocketNetworkResponse) }
		};

		public float TotalSpend { get; set; }
		public int Level { get; set; }
		public int VipTier { get; set; }
		public double PayerChurnProbability { get; set; }
		public double MedianWallet { get; set; }
	}
}
