// Stand-in for UnityEngine: WWW, the older web request: real HTTP in the background (see Networking/WebTransport), waited on by a coroutine's yield.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
		const string Hex = "0123456789abcdef";

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		Task<WebResponse> pending;
		WebResponse response;
		Texture2D decoded;
		AssetBundle bundle;
		bool bundleRequest;

		public WWW(string url) : this(url, null, null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, null)
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			Dictionary<string, string> sent = headers != null ? new Dictionary<string, string>(headers) : new Dictionary<string, string>();
			string contentType;
			if (!sent.TryGetValue("Content-Type", out contentType) && postData != null)
			{
				contentType = "application/x-www-form-urlencoded";
			}
			pending = WebTransport.Send(url, postData != null ? "POST" : "GET", postData, contentType, sent, cancel.Token);
		}

		WWW(string url, AssetBundle registered)
		{
			this.url = url;
			bundleRequest = true;
			bundle = registered;
			if (registered != null)
			{
				response = new WebResponse { code = 200 };
			}
			else
			{
				pending = WebTransport.Send(url, "GET", null, null, new Dictionary<string, string>(), cancel.Token);
			}
		}

		public string url { get; private set; }

		public override bool keepWaiting
		{
			get { return !isDone; }
		}

		public bool isDone
		{
			get
			{
				if (response == null && pending != null && pending.IsCompleted)
				{
					response = pending.Result;
					pending = null;
					if (bundleRequest && error == null)
					{
						bundle = EngineLoop.FindAssetBundle(url);
					}
				}
				return response != null;
			}
		}

		public float progress
		{
			// Jumps from 0 straight to 1 when the response arrives, while Unity's progress climbs
			// step by step as the download proceeds.
			get { return isDone ? 1f : 0f; }
		}

		public string error
		{
			get
			{
				if (!isDone)
				{
					return null;
				}
				if (response.error != null)
				{
					return response.error;
				}
				return response.code >= 200 && response.code < 300 ? null : response.code + " " + response.reason;
			}
		}

		public byte[] bytes
		{
			get { return isDone ? response.body : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		public Texture2D texture
		{
			get
			{
				if (decoded == null && isDone)
				{
					decoded = new Texture2D(2, 2);
					decoded.LoadImage(bytes);
				}
				return decoded;
			}
		}

		public AssetBundle assetBundle
		{
			get { return isDone ? bundle : null; }
		}

		/// <summary>
		/// The crc argument is ignored here, and a registered bundle comes back at once with no
		/// download, while Unity checks a non-zero crc against the downloaded bundle.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc = 0)
		{
			AssetBundle registered = EngineLoop.FindAssetBundle(url);
			if (registered != null)
			{
				Caching.MarkCached(url, version);
			}
			return new WWW(url, registered);
		}

		public static string EscapeURL(string s)
		{
			StringBuilder escaped = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s))
			{
				if (b == ' ')
				{
					escaped.Append('+');
				}
				else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0)
				{
					escaped.Append('%').Append(Hex[b >> 4]).Append(Hex[b & 15]);
				}
				else
				{
					escaped.Append((char)b);
				}
			}
			return escaped.ToString();
		}

		public void Dispose()
		{
			if (!isDone)
			{
				cancel.Cancel();
			}
		}
	}
}
