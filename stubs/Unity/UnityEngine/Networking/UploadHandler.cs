// Stand-in for UnityEngine.Networking: the upload handlers that hold a request body and its content type.
using System;

namespace UnityEngine.Networking
{
	public abstract class UploadHandler : IDisposable
	{
		public byte[] data { get; protected set; }
		public string contentType { get; set; }

		public virtual void Dispose()
		{
		}
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			this.data = data;
		}
	}
}
