using System;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Talvirio.Api;
using Talvirio.Api.Requests;
using Talvirio.Api.Responses;
using UnityEngine.Networking;
using Xunit;

namespace Game.Tests.Boot
{
	[Collection("Engine")]
	public class TalvirioTests : IClassFixture<ServerProcess>
	{
		private readonly ServerProcess server;

		public TalvirioTests(ServerProcess server)
		{
			this.server = server;
		}

		// What TalvirioCore does with a POST: the request as JSON, and the handler reading the answer.
		private ITalvirioResponse Post(string path, ITalvirioRequest request, System.Collections.Generic.Dictionary<int, Type> responses)
		{
			ITalvirioResponse answer = null;
			var handler = new TalvirioHandler(r => answer = r, e => answer = e, e => answer = e);
			using (var web = new UnityWebRequest(server.Url + path) { method = "POST", downloadHandler = new DownloadHandlerBuffer() })
			{
				web.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(request, TalvirioConfig.JsonSettings)));
				web.SetRequestHeader("Content-Type", "application/json");
				UnityWebRequestAsyncOperation sending = web.Send();
				while (!sending.isDone)
				{
					Thread.Sleep(5);
				}
				handler.OnResponse(new TalvirioStandardWrapper(TalvirioVerb.Post, request, responses, true, 30f), web);
			}
			return answer;
		}

		[Fact]
		public void AnUnknownUsersLoginIsAnErrorWithItsStatusAndTheCreatedUserLogsIn()
		{
			var request = new RocketUserLoadRequest
			{
				AuthNetwork = (int)RocketUser.AuthenticationType.Facebook,
				AuthData = new NetworkAuthData { NetworkId = "fb-" + Guid.NewGuid(), AccessToken = "token", ExpirationDate = DateTime.UtcNow.AddDays(1) }
			};

			var missing = Assert.IsType<ErrorResponse>(Post("/1/login", request, RocketUserLoadRequest.Responses));
			Assert.Equal(404, missing.Code);
			Assert.Contains(request.AuthData.NetworkId, missing.Error);

			var created = Assert.IsType<RocketUserLoadResponse>(Post("/1/users", request, RocketUserLoadRequest.Responses));
			var loggedIn = Assert.IsType<RocketUserLoadResponse>(Post("/1/login", request, RocketUserLoadRequest.Responses));
			Assert.False(string.IsNullOrEmpty(created.User.ObjectId));
			Assert.Equal(created.User.ObjectId, loggedIn.User.ObjectId);
			Assert.NotEqual(created.SessionIdentifier, loggedIn.SessionIdentifier);
		}
	}
}
