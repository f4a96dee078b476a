// Stand-in for the Facebook SDK: the result interfaces handed to callbacks.
using System.Collections.Generic;

namespace Facebook.Unity
{
	public interface IResult
	{
		string Error { get; }

		IDictionary<string, object> ResultDictionary { get; }

		string RawResult { get; }

		bool Cancelled { get; }
	}

	public interface IGraphResult : IResult
	{
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IAppLinkResult : IResult
	{
		string Url { get; }

		string TargetUrl { get; }
	}
}
