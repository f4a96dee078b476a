// Stand-in for UnityEngine.Networking: the HTTP transport under UnityWebRequest and WWW (System.Net.Http), with the GAME_SERVER_URL rewrite.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	internal sealed class WebResponse
	{
		public long code;
		public string reason;
		public byte[] body = new byte[0];
		public string error;
	}

	internal static class WebTransport
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseCookies = false, AllowAutoRedirect = true });

		/// <summary>
		/// Unity sends to the URL as given, but here, when GAME_SERVER_URL holds an absolute URI,
		/// an http or https request keeps only its path and query and takes scheme, host and port
		/// from that variable, while other schemes and relative URLs pass unchanged.
		/// </summary>
		public static string Rewrite(string url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
			Uri target, original;
			if (string.IsNullOrEmpty(server) || !Uri.TryCreate(server, UriKind.Absolute, out target) || !Uri.TryCreate(url, UriKind.Absolute, out original))
			{
				return url;
			}
			if (original.Scheme != Uri.UriSchemeHttp && original.Scheme != Uri.UriSchemeHttps)
			{
				return url;
			}
			return target.Scheme + "://" + target.Authority + original.PathAndQuery;
		}

		static readonly List<Task> s_InFlight = new List<Task>();

		public static Task<WebResponse> Send(string url, string method, byte[] body, string contentType, IDictionary<string, string> headers, CancellationToken cancel)
		{
			Task<WebResponse> task = Task.Run(() => SendAsync(url, method, body, contentType, headers, cancel));
			lock (s_InFlight)
			{
				s_InFlight.Add(task);
			}
			return task;
		}

		// A frame of a real player lasts long enough for a request to this machine to come back: before each frame the
		// loop waits (a few seconds at most) for the requests in flight, so the game sees answers after as many frames
		// whatever the speed of the machine.
		public static void WaitInFlight(int milliseconds)
		{
			Task[] tasks;
			lock (s_InFlight)
			{
				s_InFlight.RemoveAll(t => t.IsCompleted);
				tasks = s_InFlight.ToArray();
			}
			if (tasks.Length > 0)
			{
				Task.WaitAll(tasks, milliseconds);
			}
		}

		static async Task<WebResponse> SendAsync(string url, string method, byte[] body, string contentType, IDictionary<string, string> headers, CancellationToken cancel)
		{
			WebResponse response = new WebResponse();
			try
			{
				using (HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(method), Rewrite(url)))
				{
					if (body != null)
					{
						request.Content = new ByteArrayContent(body);
						if (!string.IsNullOrEmpty(contentType))
						{
							request.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
						}
					}
					foreach (KeyValuePair<string, string> header in headers)
					{
						if (header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
						{
							if (request.Content != null)
							{
								request.Content.Headers.Remove(header.Key);
								request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
							}
						}
						else
						{
							request.Headers.TryAddWithoutValidation(header.Key, header.Value);
						}
					}
					using (HttpResponseMessage answer = await client.SendAsync(request, cancel).ConfigureAwait(false))
					{
						response.code = (long)answer.StatusCode;
						response.reason = answer.ReasonPhrase;
						response.body = await answer.Content.ReadAsByteArrayAsync(cancel).ConfigureAwait(false);
					}
				}
			}
			catch (OperationCanceledException)
			{
				// HttpClient's default 100-second timeout ends here as "Request timeout", whereas
				// UnityWebRequest waits without limit when its timeout is left at 0.
				response.error = cancel.IsCancellationRequested ? "Request aborted" : "Request timeout";
			}
			catch (Exception e)
			{
				response.error = Describe(e);
			}
			return response;
		}

		static string Describe(Exception e)
		{
			HttpRequestException http = e as HttpRequestException;
			if (http != null && http.HttpRequestError == HttpRequestError.NameResolutionError)
			{
				return "Cannot resolve destination host";
			}
			if (http != null && http.HttpRequestError == HttpRequestError.ConnectionError)
			{
				return "Cannot connect to destination host";
			}
			return e.Message;
		}
	}
}
