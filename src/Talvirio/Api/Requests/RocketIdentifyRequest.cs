/*
 * Sends a list of auth network numbers, each with its auth data; a 200 status maps to
 * RocketNetworkResponse.
 */
using System;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Talvirio.Api.Requests
{
	public class RocketIdentifyRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>
		{
			{ 200, typeof(RocketNetworkResponse) }
		};

		public NetworkData[] Ids { get; set; }

		public class NetworkData
		{
			public int AuthNetwork { get; set; }
			public NetworkAuthData AuthData { get; set; }
		}
	}
}
