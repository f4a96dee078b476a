/*
 * Amazon store platform for the purchase flow. InitPackages marks the platform initialized right
 * away. A product-data response either schedules the shared RetryInitPackages coroutine or runs
 * the leftover check. Purchase receipts go to the server for verification, and one of three
 * callbacks reports the result to StatsManager as Real, Fake or Unknown. Under strict purchase
 * granting, only the success callback completes the attempt.
 */
using System.Linq;
using Talvirio.Api;
using com.amazon.device.iap.cpt;
using System.Collections.Generic;
using Talvirio.Api.Requests;
using Talvirio.Api.Responses;
using System;

namespace Assets.Payments
{
    public class AmazonPaymentPlatform : PaymentPlatform
    {
        private List<PurchaseAttempt> OpenAttempts { get; set; }
        private string UserID { get; set; }
        /// <summary>
        /// Static, so its value is shared by every instance; together with DidInit it gates the
        /// leftover check.
        /// </summary>
        private static bool ExperimentsLoaded = false;

        public AmazonPaymentPlatform()
        {
            OpenAttempts = new List<PurchaseAttempt>();
        }

        public override void InitPackages(string[] packageIds)
        {
            UnityEngine.Debug.Log("Initializing packages: [" + String.Join(", ", packageIds) + "]");

            // No product data is requested here, so DidInit becomes true at once and the package
            // ids are only logged.
            DidInit = true;
        }

        public override void DoGameStartActions()
        {

        }

        private void CheckIfReadyToConsumeLeftoverItems()
        {
            if (DidInit && ExperimentsLoaded)
            {
            }
        }

        private void ConsumeLeftoverItems(GetPurchaseUpdatesResponse response)
        {
            
        }

        public override void Purchase(PurchaseAttempt attempt)
        {
        }

        #region AmazonIAP event handlers
        private void Amazon_purchaseResponseEvent(PurchaseResponse response)
        {
        }

        private void Amazon_getProductDataResponseEvent(GetProductDataResponse response)
        {
            // A null ProductDataMap is logged as 0 items instead of being dereferenced.
            UnityEngine.Debug.Log("Received Amazon purchase data - status: " + response.Status + " - # items:  " + (response.ProductDataMap != null ? response.ProductDataMap.Count : 0));
            // Status is compared after ToLower. A failed status, a missing map and an empty map
            // are all handled the same way and start a retry.
            if (response.Status.ToLower() != "successful" || response.ProductDataMap == null || response.ProductDataMap.Count == 0)
            {
                UnityEngine.Debug.Log("Received null / empty IAP back from GetProductData; retrying...");

                // The base-class RetryInitPackages throttles itself, so repeated bad responses do
                // not start overlapping retries.
                UnityRunner.Instance.StartCoroutine(RetryInitPackages());
            }
            else
            {
                // check if we have any leftovers to consume
                CheckIfReadyToConsumeLeftoverItems();
            }
        }

        private void HandleUnknownAmazonPurchase(PurchaseReceipt receipt)
        {
        }
        #endregion

        private void VerifyAmazonPurchase(PurchaseReceipt receipt, PurchaseAttempt attempt)
        {
            // A missing receipt or an empty ReceiptId becomes the literal "none", so the request
            // always carries a value; UserID is handled the same way below.
            var receiptId = (receipt != null && !string.IsNullOrEmpty(receipt.ReceiptId))
                ? receipt.ReceiptId
                : "none";

            var package = attempt.Package;

            // Grant values are read once up front, so all three callbacks report the same numbers.
            var quantity = package.GetGrantValue("Credits");
            var vipPoints = package.GetGrantValue("VIPPoints");

            var request = new VerifyAmazonPurchaseRequest
            {
                ProductId = package.PlatformId,
                UserId = String.IsNullOrEmpty(UserID) ? "none":UserID,
                ReceiptId = receiptId,
                Price = package.PriceInDollars,
            };

            // The linked player id is attached only when the feature is enabled and an account is
            // linked.
            if (MarqueeRewardsManager.Instance.IsFeatureEnabled() && MarqueeRewardsManager.Instance.IsLinked())
            {
                request.MarqueePlayerId = MarqueeRewardsManager.Instance.LinkedAccount.PlayerId;
            }

            // The handler takes its callbacks in the order success, server error, connection
            // failure. In strict mode the attempt completes only here, after the server accepts
            // the receipt.
            var handler = new TalvirioHandler(
                (response) =>
                {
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
                    // error
                    UserManager.Instance.MarkInvalidPurchase();

                    // A rejected receipt marks the purchase invalid and is tracked as Fake.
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
                    // connection
                    UserManager.Instance.MarkInvalidPurchase();

                    // A connection failure also marks the purchase invalid, but it is tracked as
                    // Unknown because the server gave no verdict.
                    StatsManager.Instance.TrackPurchaseVerification(
                        package.PlatformId,
                        quantity,
                        package.Price,
                        vipPoints,
                        PurchaseVerificationResult.Unknown,
                        attempt);
                });
            // The outcome of this request arrives only through the handler callbacks above.
            TalvirioCore.Api.VerifyAmazonPurchase(request, handler);
        }
    }
}
