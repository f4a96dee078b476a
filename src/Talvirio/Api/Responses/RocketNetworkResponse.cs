/*
 * A user's id and session token, the networks the user is known on with an id for each, and
 * network game data keyed by string.
 */
using System.Collections.Generic;

namespace Talvirio.Api.Responses
{
	public class RocketNetworkResponse : ITalvirioResponse
	{
		public enum NetworkId
		{
			FACEBOOK = 1,
			DEVICE = 2,
			EMAIL = 3
		}

		public class NetworkIdentity
		{
			public NetworkId Network { get; set; }
			public string Id { get; set; }
		}

		public string Id { get; set; }
		public string SessionToken { get; set; }
		public List<NetworkIdentity> NetworkIds { get; set; }
		public Dictionary<string, NetworkGameData> NetworkData { get; set; }
	}
}
