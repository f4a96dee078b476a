/*
 * Apple store platform. InitPackages only logs the ids and sets DidInit. VerifyPurchase finds the
 * pending attempt for a product in RecentAttempts and sends the receipt to the server, with the
 * price and, when linked, the player id. Every outcome removes the attempt. Strict purchase
 * granting completes it only after server success, while rejections and connection failures mark
 * the purchase invalid and are tracked as Fake or Unknown.
 */
using System.Linq;
using Talvirio.Api;
using Talvirio.Api.Requests;
using System.Collections.Generic;
using Talvirio.Api.Responses;

namespace Assets.Payments
{
    public class IOSPaymentPlatform : PaymentPlatform
    {
        private List<PurchaseAttempt> RecentAttempts { get; set; }

        public IOSPaymentPlatform()
        {
            RecentAttempts = new List<PurchaseAttempt>();
        }

        public override void DoGameStartActions()
        {
        }

        public override void InitPackages(string[] packageIds)
        {
            UnityEngine.Debug.Log("Initializing packages: [" + string.Join(", ", packageIds) + "]");
            DidInit = true;
        }

        public override void Purchase(PurchaseAttempt attempt)
        {
        }

        private void VerifyPurchase(string receipt, string product)
        {
            // Takes the first attempt whose platform id matches; if none is pending, the receipt
            // is logged and skipped.
            var attempt = RecentAttempts.FirstOrDefault(a => a.Package.PlatformId == product);

            if (attempt == null)
            {
                UnityEngine.Debug.Log("No recent attempt to verify against");
                return;
            }

            var package = attempt.Package;
            var quantity = package.GetGrantValue("Credits");
            var vipPoints = package.GetGrantValue("VIPPoints");

            // ProductId comes from the argument, which equals package.PlatformId because of the
            // lookup above.
            var request = new VerifyApplePurchaseRequest
            {
                ProductId = product,
                Receipt = receipt,
                Price = package.PriceInDollars,
            };

            if (MarqueeRewardsManager.Instance.IsFeatureEnabled() && MarqueeRewardsManager.Instance.IsLinked())
            {
                request.MarqueePlayerId = MarqueeRewardsManager.Instance.LinkedAccount.PlayerId;
            }

            var handler = new TalvirioHandler(
                (response) =>
                {
                    // Removal on every outcome keeps later receipts for the same product matched
                    // to the next pending attempt.
                    RecentAttempts.Remove(attempt);
                    // success
                    if(UserManager.Instance.StrictPurchaseGranting())
                    {
                        attempt.TriggerComplete();
                    }

                    StatsManager.Instance.TrackPurchaseVerification(
                        package.PlatformId,
                        quantity,
                        package.Price,
                        vipPoints,
                        PurchaseVerificationResult.Real,
                        attempt);
                },
                (e) =>
                {
                    RecentAttempts.Remove(attempt);
                    // error
                    UserManager.Instance.MarkInvalidPurchase();

                    StatsManager.Instance.TrackPurchaseVerification(
                        package.PlatformId,
                        quantity,
                        package.Price,
                        vipPoints,
                        PurchaseVerificationResult.Fake,
                        attempt);
                },
                (e) =>
                {
                    RecentAttempts.Remove(attempt);
                    // connection
                    UserManager.Instance.MarkInvalidPurchase();

                    StatsManager.Instance.TrackPurchaseVerification(
                        package.PlatformId,
                        quantity,
                        package.Price,
                        vipPoints,
                        PurchaseVerificationResult.Unknown,
                        attempt);
                });
            TalvirioCore.Api.VerifyApplePurchase(request, handler);
        }
    }
}
