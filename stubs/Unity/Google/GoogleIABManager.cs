// Stand-in for Prime31 Google In-App Billing: the purchase events.
using System;

namespace Google
{
	public static class GoogleIABManager
	{
		public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;

		internal static void RaisePurchaseCompleteAwaitingVerification(string purchaseData, string signature)
		{
			if (purchaseCompleteAwaitingVerificationEvent != null)
			{
				purchaseCompleteAwaitingVerificationEvent(purchaseData, signature);
			}
		}
	}
}
