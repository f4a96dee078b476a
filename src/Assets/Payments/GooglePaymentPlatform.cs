/*
 * Google Play purchasing. InitPackages initializes the store and subscribes to the receipt event
 * once per process, then requests product data. The product-data callback marks the platform
 * initialized, runs the leftover check and starts a ten-second polling loop. Before buying,
 * Purchase saves the package in the user's PotentiallyUnconsumedSkus, so an item that was paid for
 * but not consumed can still be granted later by ConsumeLeftoverItems. Incoming receipts are
 * matched by product id to RecentAttempts and sent to the server. StrictPurchaseGranting decides
 * whether an attempt completes on the store callback or only after server verification.
 */
using System.Linq;
using Talvirio.Api;
using Engine;
using Newtonsoft.Json;
using System.Collections.Generic;
using Google;
using Talvirio.Api.Requests;
using Talvirio.Api.Responses;
using System.Collections;

namespace Assets.Payments
{
    public class GooglePaymentPlatform : PaymentPlatform
    {
        /// <summary>
        /// Holds attempts waiting for a receipt. Lookup takes the first match by platform id, so
        /// two pending buys of the same product are matched in list order.
        /// </summary>
        private List<PurchaseAttempt> RecentAttempts { get; set; }

        /// <summary>
        /// Static and set only by DoGameStartActions; together with DidInit it gates leftover
        /// consumption.
        /// </summary>
        private static bool ExperimentsLoaded = false;
        /// <summary>
        /// Prevents a second PollInitPackages loop from starting on later product responses.
        /// </summary>
        private bool m_pollingStarted = false;
        /// <summary>
        /// Static, so store initialization and the event subscription happen once even if several
        /// instances call InitPackages.
        /// </summary>
        private static bool didInitConfig = false;

        /// <summary>
        /// Flag that indicates if leftover items can be consumed.
        /// </summary>
        private bool m_canConsume = true;

        public GooglePaymentPlatform()
        {
            RecentAttempts = new List<PurchaseAttempt>();
        }

        public override void ReceiveIAPProducts(List<IAPProduct> products)
        {
            // The base call either schedules a retry or sets DidInit, and the leftover check below
            // depends on that flag.
            base.ReceiveIAPProducts(products);

            // An empty but non-null list also gets here; unless DidInit was already set, the
            // leftover check then consumes nothing.
            if (products != null)
            {
                // check if we have any leftovers to consume
                CheckIfReadyToConsumeLeftoverItems();

                if (!m_pollingStarted)
                {
                    // Polling starts on the first non-null response and retries initialization
                    // every ten seconds from then on.
                    UnityRunner.Instance.StartCoroutine(PollInitPackages());
                    m_pollingStarted = true;
                }
            }
        }

        public override void DoGameStartActions()
        {
            // Game start is one of the two triggers for the leftover check; whichever of this and
            // a product response happens second actually consumes.
            ExperimentsLoaded = true;
            CheckIfReadyToConsumeLeftoverItems();
        }

        public void CheckIfReadyToConsumeLeftoverItems()
        {
            // Both flags must be true: DidInit comes from a non-empty product response and
            // ExperimentsLoaded from game start.
            if (DidInit && ExperimentsLoaded)
            {
                ConsumeLeftoverItems();
            }
        }

        public override void InitPackages(string[] packageIds)
        {
            UnityEngine.Debug.Log("Initializing packages: [" + string.Join(", ", packageIds) + "]");
            // Subscribing only once keeps the receipt handler from running several times per
            // receipt.
            if(!GooglePaymentPlatform.didInitConfig)
            {
                GooglePaymentConfig config = PlatformConstants.GetConfig<GooglePaymentConfig>();
                // Without a config the store is not initialized, but the event subscription and
                // the product request still run.
                if(config != null)
                {
                    IAP.init(config.StoreKey, UnityRunner.Instance);
                }

                GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += GoogleIABManager_purchaseCompleteAwaitingVerificationEvent;

                GooglePaymentPlatform.didInitConfig = true;
            }
            // Re-arms ConsumeLeftoverItems, which turns itself off after each pass, so each
            // InitPackages call allows one more pass.
            m_canConsume = true;
            // Results come back through ReceiveIAPProducts.
            IAP.requestProductData(packageIds, packageIds, ReceiveIAPProducts);
        }

        public IEnumerator PollInitPackages()
        {
            while (true)
            {
                // The loop never ends, but each retry it starts still goes through the base-class
                // five-second throttle.
                yield return new UnityEngine.WaitForSeconds(10);

                UnityEngine.Debug.Log("Polling packages...");
                UnityRunner.Instance.StartCoroutine(RetryInitPackages());
            }
        }

        /// <summary>
        /// Starts the purchase of the attempt's package on the store.
        /// </summary>
        public override void Purchase(PurchaseAttempt attempt)
        {
            // Added before the store call so the receipt event can find this attempt by platform
            // id.
            RecentAttempts.Add(attempt);
            // save off an anonymous reference to everything awarded on this purchase
            // in the very unlikely event that we can't consume until a later launch
            var currencyRewards = attempt.Package.CalculateAllResourcesGranted();
            var platformId = attempt.Package.PlatformId;

            // if we already had an entry saved, remove so we don't re-add the key
            if (UserManager.Instance.User.PotentiallyUnconsumedSkus.ContainsKey(platformId))
            {
                UserManager.Instance.User.PotentiallyUnconsumedSkus.Remove(platformId);
            }

            // The saved record holds the name, price and resource grants, which
            // ConsumeLeftoverItems uses to rebuild the package if the item later turns up
            // unconsumed.
            UserManager.Instance.User.PotentiallyUnconsumedSkus.Add(
                platformId,
                new LeftOverPurchase
                {
                    Name = attempt.Package.Name,
                    Price = (float)attempt.Package.Price,
                    ResourceGrants = currencyRewards,
                });

            // Read before the store call, so the callback uses the mode that applied when the
            // purchase began.
            bool strictMode = UserManager.Instance.StrictPurchaseGranting();

            IAP.purchaseConsumableProduct(
                platformId,
                (bool success, IAP.TransactionResult transactionResult, string error) =>
                {
                    if (success)
                    {
                        // In strict mode, completion waits for server verification in
                        // VerifyGooglePurchase.
                        if(!strictMode)
                        {
                            attempt.TriggerComplete();
                        }

                        // The record is cleared only on success; after a failure it stays, so a
                        // later leftover pass can still match the product.
                        if (UserManager.Instance.User.PotentiallyUnconsumedSkus.ContainsKey(platformId))
                        {
                            UserManager.Instance.User.PotentiallyUnconsumedSkus.Remove(platformId);
                        }
                    }
                    else
                    {
                        // The purchase attempt failed. Pass that through to the callback.
                        attempt.TriggerError(error);

                        // Retry initializing packages as a hackfix for no packages found error
                        UnityRunner.Instance.StartCoroutine(RetryInitPackages());
                    }
                });
        }

        /// <summary>
        /// Consumes all items the user has left over, including the purchaes made just now if possible.
        /// </summary>
        private void ConsumeLeftoverItems()
        {
            // Each InitPackages call allows at most one pass, even though both game start and
            // product responses trigger this method.
            if(!m_canConsume)
            {
                return;
            }
            m_canConsume = false;
            // Get the user before we start consuming
            var user = UserManager.Instance.User;
            // Goes through whatever the store reports as owned at this moment.
            foreach (var purchase in IAP.androidPurchasedItems)
            {
                PurchasePackage package = null;

                // first see if we have a potential purchase saved locally
                if (user.PotentiallyUnconsumedSkus.ContainsKey(purchase.productId))
                {
                    // we have a potential purchase for this
                    var potentialPurchase = user.PotentiallyUnconsumedSkus[purchase.productId];
                    package = PurchasePackageFactory.BuildLeftOverPackage(
                        potentialPurchase.Name,
                        purchase.productId,
                        potentialPurchase.Price,
                        potentialPurchase.ResourceGrants);
                    // Removed once matched, so a saved record is used only once; its grants come
                    // from purchase time, not from PurchaseManager's current package.
                    user.PotentiallyUnconsumedSkus.Remove(purchase.productId);
                }
                else
                {
                    package = PlatformConstants.PurchaseManager.GetPackageByPlatformId(purchase.productId);
                }

                // A product with no package is still consumed so it stops showing as purchased;
                // the experiment only decides whether the message is logged as info or as an
                // error.
                if (package == null)
                {
                    // Copied to a local so the callback uses this iteration's purchase.
                    var leftOverPurchase = purchase;

                    // We have found a purchase that we no longer have a record for
                    // so just consume it to clear the queue and move on
                    IAP.consumeProduct(leftOverPurchase.productId, (bool success, IAP.TransactionResult transactionResult, string error) =>
                    {
                        var message = "Could not find package for " + leftOverPurchase.productId + " but consuming it anyways to clear the queue.";
                        if (UserManager.Instance.GetExperiment("DisablePackageClearError") == (int)BooleanExperiment.Enabled)
                        {
                            UnityEngine.Debug.Log(message);
                        }
                        else
                        {
                            UnityEngine.Debug.LogError(message);
                        }
                    });
                    continue;
                }

                // The consume call is not awaited, and the attempt below is built whatever the
                // consume result is.
                IAP.consumeProduct(package.PlatformId, (bool success, IAP.TransactionResult transactionResult, string error) =>
                {
                    if (success)
                    {
                        UnityEngine.Debug.Log("Consumed product after-the-fact successfully: " + transactionResult.ProductId);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("Failed to consume product after-the-fact successfully: " + package.PlatformId + " " + error);
                    }
                });
                // A new attempt tagged "LeftOver" is built for the grant; it is never added to
                // RecentAttempts.
                var attempt = new PurchaseAttempt
                {
                    Package = package,
                    Source = "LeftOver",
                    Detail = string.Empty
                };

                // In strict mode, nothing in this pass completes the attempt.
                if(!UserManager.Instance.StrictPurchaseGranting())
                {
                    // Force the callback to happen
                    attempt.TriggerComplete();
                }
            }
        }

        private void GoogleIABManager_purchaseCompleteAwaitingVerificationEvent(string data, string signature)
        {
            // Each guard logs and returns, so a malformed receipt is dropped without verification.
            if (null == data)
            {
                UnityEngine.Debug.LogError("No receipt returned to verify");
                return;
            }

            // The receipt is parsed only to read productId; the raw string is what gets sent to
            // the server.
            var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(data);

            if (!dict.ContainsKey("productId"))
            {
                UnityEngine.Debug.LogError("Receipt is missing productId");
                return;
            }

            // `as string` yields null for a productId that is not a string, and the next check
            // catches that.
            var product = dict["productId"] as string;

            if (null == product)
            {
                UnityEngine.Debug.LogError("productId on returned receipt is null");
                return;
            }

            VerifyGooglePurchase(data, signature, product);
        }

        private void VerifyGooglePurchase(string data, string signature, string product)
        {
            var attempt = RecentAttempts.FirstOrDefault(a => a.Package.PlatformId == product);

            // A receipt with no pending attempt is logged and not verified.
            if (attempt == null)
            {
                UnityEngine.Debug.Log("No recent attempt to verify against");
                return;
            }

            var package = attempt.Package;
            var quantity = package.GetGrantValue("Credits");
            var vipPoints = package.GetGrantValue("VIPPoints");

            // The raw receipt JSON and the signature are forwarded exactly as received.
            var request = new VerifyGooglePurchaseRequest
            {
                ProductId = package.PlatformId,
                Receipt = data,
                Signature = signature,
                Price = package.PriceInDollars,
            };

            if (MarqueeRewardsManager.Instance.IsFeatureEnabled() && MarqueeRewardsManager.Instance.IsLinked())
            {
                request.MarqueePlayerId = MarqueeRewardsManager.Instance.LinkedAccount.PlayerId;
            }

            // Every outcome removes the attempt from RecentAttempts, so a later receipt for the
            // same product matches the next pending attempt.
            var handler = new TalvirioHandler(
                (response) =>
                {
                    RecentAttempts.Remove(attempt);

                    // success
                    if(UserManager.Instance.StrictPurchaseGranting())
                    {
                        // Strict mode defers completion to this point.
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
                    // A server rejection marks the purchase invalid and is tracked as Fake.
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
                    // A connection failure is handled like a rejection but tracked as Unknown.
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
            TalvirioCore.Api.VerifyGooglePurchase(request, handler);
        }
    }
}
