/*
 * Facebook payment platform whose InitPackages sets DidInit at once, without requesting product
 * data from any store.
 */
using Talvirio.Api.Requests;
using Facebook.Unity;
using Talvirio.Api.Responses;
using Talvirio.Api;

namespace Assets.Payments
{
    public class FacebookPaymentPlatform : PaymentPlatform
    {
        public FacebookPaymentPlatform()
        {
        }

        public override void InitPackages(string[] packageIds)
        {
            DidInit = true;
        }

        public override void DoGameStartActions()
        {
        }

        public override void Purchase(PurchaseAttempt attempt)
        {
        }
    }
}
