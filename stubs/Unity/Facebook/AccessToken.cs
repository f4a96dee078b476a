// Stand-in for the Facebook SDK: the access token of the logged-in user.
using System;

namespace Facebook.Unity
{
	public class AccessToken
	{
		internal AccessToken(string tokenString, string userId, DateTime expirationTime)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
		}

		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }

		public string UserId { get; private set; }

		public DateTime ExpirationTime { get; private set; }
	}
}
