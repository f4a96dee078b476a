/*
 * Submits one email address; a 200 status maps to RocketNetworkResponse.
 */
using System;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Talvirio.Api.Requests
{
	public class SubmitEmailAddressRequest : ITalvirioRequest
	{
		public static readonly Dictionary<int, Type> Responses = new Dictionary<int, Type>
		{
			{ 200, typeof(RocketNetworkResponse) }
		};

		public string Email { get; set; }
	}
}
