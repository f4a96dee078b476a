// Stand-in for UnityEngine.Networking: the download handlers that take a response body as bytes and text, a texture, or the asset bundle the host registered for the URL.
using System;
using System.Text;

namespace UnityEngine.Networking
{
	public abstract class DownloadHandler : IDisposable
	{
		byte[] received;

		public bool isDone { get; private set; }

		public byte[] data
		{
			get { return received; }
		}

		public string text
		{
			get { return received != null ? Encoding.UTF8.GetString(received) : string.Empty; }
		}

		internal virtual void Receive(string url, byte[] body, bool succeeded)
		{
			received = body;
			isDone = true;
		}

		public virtual void Dispose()
		{
			received = null;
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		Texture2D decoded;

		public DownloadHandlerTexture()
		{
		}

		public DownloadHandlerTexture(bool readable)
		{
		}

		public Texture2D texture
		{
			get
			{
				if (decoded == null && data != null)
				{
					Texture2D candidate = new Texture2D(2, 2);
					if (candidate.LoadImage(data))
					{
						decoded = candidate;
					}
				}
				return decoded;
			}
		}
	}

	// A bundle asked for with a version is kept in the cache once it is loaded.
	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		readonly long version = -1;

		public DownloadHandlerAssetBundle(string url, uint crc)
		{
		}

		public DownloadHandlerAssetBundle(string url, uint version, uint crc)
		{
			this.version = version;
		}

		public AssetBundle assetBundle { get; private set; }

		internal bool TryRegistered(string url)
		{
			assetBundle = EngineLoop.FindAssetBundle(url);
			if (assetBundle != null && version >= 0)
			{
				Caching.MarkCached(url, (int)version);
			}
			return assetBundle != null;
		}

		internal override void Receive(string url, byte[] body, bool succeeded)
		{
			base.Receive(url, body, succeeded);
			if (assetBundle == null && succeeded)
			{
				TryRegistered(url);
			}
		}
	}
}
