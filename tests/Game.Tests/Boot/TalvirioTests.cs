using Game.Tests.Start;
using Talvirio;
using Talvirio.Api;
using Xunit;

namespace Game.Tests.Boot
{
	[Collection("Engine")]
	public class TalvirioTests
	{
		// The start's server auth (RocketNetwork through TalvirioCore): the account the server identifies for the device is kept
		// with its session, and the next start of the same device is given the same account in a new session.
		[Fact]
		public void TheStartIdentifiesTheDevicesAccountOnTheServerAndTheNextStartGetsTheSameOne()
		{
			// Resetting the state makes RunUntil wait for a fresh authentication.
			RocketNetwork.AuthenticationState = RocketNetwork.State.NotAuthenticated;
			GameRun.Start();
			Assert.True(GameRun.RunUntil(() => RocketNetwork.AuthenticationState == RocketNetwork.State.Authenticated));
			string id = RocketNetwork.Id;
			string session = RocketNetwork.SessionToken;
			Assert.False(string.IsNullOrEmpty(id));
			Assert.Equal(id, TalvirioCore.Cache.Data.RocketId);

			RocketNetwork.AuthenticationState = RocketNetwork.State.NotAuthenticated;
			GameRun.Start(false);
			Assert.True(GameRun.RunUntil(() => RocketNetwork.AuthenticationState == RocketNetwork.State.Authenticated));
			Assert.Equal(id, RocketNetwork.Id);
			// A new token shows a new session for the same account.
			Assert.NotEqual(session, RocketNetwork.SessionToken);
		}
	}
}
