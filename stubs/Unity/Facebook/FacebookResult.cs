// Stand-in for the Facebook SDK: a result built from the JSON body of an answer.
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
	/// <summary>
	/// One class serves all four result kinds; the Facebook SDK uses a separate class for each.
	/// </summary>
	internal class FacebookResult : IGraphResult, ILoginResult, IAppRequestResult, IAppLinkResult
	{
		internal FacebookResult(JObject body)
		{
			RawResult = body.ToString(Formatting.None);
			ResultDictionary = MiniJSON.Json.Deserialize(RawResult) as Dictionary<string, object>;
			Cancelled = (bool?)body["cancelled"] ?? false;
			Url = (string)body["url"];
			TargetUrl = (string)body["target_url"];
			Error = (string)body["error"]?["message"];
		}

		internal static FacebookResult Failure(int code, string message)
		{
			return new FacebookResult(new JObject { ["error"] = new JObject { ["message"] = message, ["code"] = code } });
		}

		public string Error { get; private set; }

		public IDictionary<string, object> ResultDictionary { get; private set; }

		public string RawResult { get; private set; }

		public bool Cancelled { get; private set; }

		public string Url { get; private set; }

		public string TargetUrl { get; private set; }
	}
}
