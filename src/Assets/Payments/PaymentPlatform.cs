/*
 * Base class for store platforms. Subclasses request product data in InitPackages and pass the
 * results to ReceiveIAPProducts, which sets DidInit for a non-empty list and starts
 * RetryInitPackages otherwise. RetryInitPackages is a throttled coroutine that hands the actual
 * retry to PurchaseManager.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Assets.Payments
{
    /// <summary>
    /// Base class for payment platforms.
    /// </summary>
    public abstract class PaymentPlatform
    {
        #region Constructor

        protected PaymentPlatform()
        {
        }

        #endregion

        #region Init Packages

        /// <summary>
        /// Lets only one RetryInitPackages coroutine wait at a time; extra calls end at once.
        /// </summary>
        protected bool m_isAlreadyRetrying = false;
        public abstract void InitPackages(string[] packageIds);

        public virtual void ReceiveIAPProducts(List<IAPProduct> products)
        {
            if (products == null || products.Count == 0)
            {
                UnityEngine.Debug.Log("Received null / empty IAP back from requestProductData; retrying...");

                UnityRunner.Instance.StartCoroutine(RetryInitPackages());
            }
            else
            {
                UnityEngine.Debug.Log("Successfully received: " + products.Count + " packages from requestProductData.");
                DidInit = true;
            }
        }

        protected DateTime m_lastRetryInitTime = DateTime.MinValue;

        public IEnumerator RetryInitPackages()
        {
            if (!m_isAlreadyRetrying)
            {
                m_isAlreadyRetrying = true;
                // Waits until five seconds have passed since the last retry. The first retry goes
                // ahead at once because the last time starts at DateTime.MinValue. For example,
                // with a retry at 0s, a call at 2s waits until 5s.
                yield return new UnityEngine.WaitWhile(() => (DateTime.Now - m_lastRetryInitTime).TotalSeconds < 5);
                m_lastRetryInitTime = DateTime.Now;
                PlatformConstants.PurchaseManager.RetryInitPackages();
                m_isAlreadyRetrying = false;
            }
        }

        public bool DidInit { get; protected set; }

        #endregion

        #region Purchase Flow

        #region Preflight

        public abstract void DoGameStartActions();

        public bool forceBadReceiptDebugFlag { get; set; }

        #endregion

        #region Launch Purchase

        public abstract void Purchase(PurchaseAttempt attempt);

        #endregion

        #endregion
    }
}
