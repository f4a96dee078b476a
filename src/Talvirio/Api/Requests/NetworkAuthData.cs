/*
 * A network id, an access token and an optional expiration date.
 */
using System;

namespace Talvirio.Api.Requests
{
	public class NetworkAuthData
	{
		public string NetworkId { get; set; }
		public string AccessToken { get; set; }
		public DateTime? ExpirationDate { get; set; }
	}
}
