/*
 * Sends a player id and birthday; a 200 status maps to the rewards response and a 400 status maps
 * to ErrorResponse.
 */
using System;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Talvirio.Api.Requests
{
	public class LinkMarqueeRewardsRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>
		{
			{ 200, typeof(MarqueeRewardsResponse) },
			{ 400, typeof(ErrorResponse) }
		};

		public string PlayerId { get; set; }
		public string Birthday { get; set; }
	}
}
