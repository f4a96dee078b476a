// Stand-in for the Adjust SDK: event tracking is accepted and logged.
namespace com.adjust.sdk
{
	public static class Adjust
	{
		public static void trackEvent(AdjustEvent adjustEvent)
		{
			UnityEngine.Debug.Log("[Adjust] trackEvent " + adjustEvent);
		}
	}
}
