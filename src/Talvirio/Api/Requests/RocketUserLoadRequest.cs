/*
 * Loads a user by auth network number and auth data; a 200 status maps to RocketUserLoadResponse.
 */
using System;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Talvirio.Api.Requests
{
	public class RocketUserLoadRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>
		{
			{ 200, typeof(RocketUserLoadResponse) }
		};

		public int AuthNetwork { get; set; }
		public NetworkAuthData AuthData { get; set; }
	}
}
