// Stand-in for UnityEngine.Networking: the AsyncOperation of a sent UnityWebRequest, done when the request's answer is in.
namespace UnityEngine.Networking
{
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequestAsyncOperation(UnityWebRequest request)
		{
			webRequest = request;
		}

		public UnityWebRequest webRequest { get; private set; }

		public override bool isDone
		{
			get { return webRequest.isDone; }
		}

		public override float progress
		{
			get { return webRequest.isDone ? 1f : 0f; }
		}
	}
}
