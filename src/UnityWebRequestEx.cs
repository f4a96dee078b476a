/*
 * True only for a finished request with no error and a 2xx status; false for null.
 */
using UnityEngine.Networking;

public static class UnityWebRequestEx
{
	public static bool IsSuccessfulRequest(this UnityWebRequest request)
	{
		return request != null && request.isDone && !request.isError && request.responseCode >= 200 && request.responseCode < 300;
	}
}
