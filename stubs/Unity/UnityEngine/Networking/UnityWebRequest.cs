// Stand-in for UnityEngine.Networking: UnityWebRequest, which does real HTTP in the background (see WebTransport) and shows the answer on the main thread once it is in.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class UnityWebRequest : IDisposable
	{
		readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		CancellationTokenSource cancel;
		Task<WebResponse> pending;
		UnityWebRequestAsyncOperation operation;
		bool done;
		long code;
		string failure;

		public UnityWebRequest() : this(null)
		{
		}

		public UnityWebRequest(string url) : this(url, "GET", null, null)
		{
		}

		public UnityWebRequest(string url, string method) : this(url, method, null, null)
		{
		}

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
			disposeDownloadHandlerOnDispose = true;
			disposeUploadHandlerOnDispose = true;
		}

		public string url { get; set; }
		public string method { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public bool disposeDownloadHandlerOnDispose { get; set; }
		public bool disposeUploadHandlerOnDispose { get; set; }

		public bool isDone
		{
			get { Poll(); return done; }
		}

		public bool isError
		{
			get { Poll(); return failure != null; }
		}

		public string error
		{
			get { Poll(); return failure; }
		}

		public long responseCode
		{
			get { Poll(); return code; }
		}

		public float downloadProgress
		{
			// Unity reports a fraction as the body arrives, but this stub gives only -1 before
			// Send, 0 while the request is in flight and 1 once Poll has taken the answer.
			get { Poll(); return done ? 1f : (operation != null ? 0f : -1f); }
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer(), null);
		}

		public static UnityWebRequest Delete(string uri)
		{
			return new UnityWebRequest(uri, "DELETE", null, null);
		}

		public static UnityWebRequest Put(string uri, byte[] bodyData)
		{
			return new UnityWebRequest(uri, "PUT", new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
		}

		public static UnityWebRequest GetTexture(string uri)
		{
			return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(true), null);
		}

		public static UnityWebRequest GetAssetBundle(string uri, uint crc = 0)
		{
			// The crc goes to a handler that never checks it, unlike Unity, which fails the load
			// on a mismatch unless the crc is 0.
			return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, crc), null);
		}

		public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
		{
			return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, version, crc), null);
		}

		public void SetRequestHeader(string name, string value)
		{
			requestHeaders[name] = value;
		}

		public UnityWebRequestAsyncOperation Send()
		{
			if (operation != null)
			{
				return operation;
			}
			operation = new UnityWebRequestAsyncOperation(this);
			DownloadHandlerAssetBundle bundleHandler = downloadHandler as DownloadHandlerAssetBundle;
			// A bundle the host registered for this URL finishes at once with code 200 and no
			// network traffic, where Unity would download it.
			if (bundleHandler != null && bundleHandler.TryRegistered(url))
			{
				Finish(new WebResponse { code = 200 });
				return operation;
			}
			cancel = new CancellationTokenSource();
			pending = WebTransport.Send(url, method, uploadHandler != null ? uploadHandler.data : null, uploadHandler != null ? uploadHandler.contentType : null, new Dictionary<string, string>(requestHeaders), cancel.Token);
			return operation;
		}

		public void Abort()
		{
			Poll();
			if (operation != null && !done)
			{
				pending = null;
				cancel.Cancel();
				Finish(new WebResponse { error = "Request aborted" });
			}
		}

		void Poll()
		{
			if (!done && pending != null && pending.IsCompleted)
			{
				WebResponse response = pending.Result;
				pending = null;
				Finish(response);
			}
		}

		void Finish(WebResponse response)
		{
			code = response.code;
			failure = response.error;
			if (downloadHandler != null)
			{
				downloadHandler.Receive(url, response.body, response.error == null && code >= 200 && code < 300);
			}
			done = true;
		}

		public void Dispose()
		{
			if (cancel != null && !done)
			{
				cancel.Cancel();
			}
			if (disposeDownloadHandlerOnDispose && downloadHandler != null)
			{
				downloadHandler.Dispose();
			}
			if (disposeUploadHandlerOnDispose && uploadHandler != null)
			{
				uploadHandler.Dispose();
			}
		}
	}
}
