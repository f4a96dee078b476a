/*
 * Tracks one purchase request as it moves through its states, from Processing to Complete or
 * Error. The payment side ends an attempt through one of two trigger methods. TriggerComplete
 * grants and logs the package. TriggerError records and logs the failure message.
 */
using System;
using System.Collections.Generic;

public class PurchaseAttempt
{
    public enum PurchaseState
    {
        Processing,
        Error,
        Complete
    }

    /// <summary>
    /// Lowercased error messages that are logged at normal level instead of as errors. The match
    /// must be exact after lowercasing both sides.
    /// </summary>
    private static List<string> PURCHASE_ERROR_BLACKLIST = new List<string>(new [] {
        "Cannot connect to iTunes Store".ToLowerInvariant(), // EN
        "Imposible conectarse a iTunes Store".ToLowerInvariant(), // ES
        "Connexion à l’iTunes Store impossible".ToLowerInvariant(), // FR
        "無法連接 iTunes Store".ToLowerInvariant(), // ZH
        "User canceled. (response: -1005:User cancelled)".ToLowerInvariant(), // USER CANCELLED
        "Null data in IAB result (response: -1002:Bad response received)".ToLowerInvariant(), // EMPTY PRODUCT NAME
        "products have not yet been received. Did you call requestProductData and wait for a return event?".ToLowerInvariant() // PRODUCT NOT RECEIVED
    });

    public PurchasePackage Package { get; set; }
    /// <summary>
    /// A new attempt starts as Processing because that is the enum's first, zero-valued member.
    /// </summary>
    public PurchaseState State { get; set; }
    public string Source { get; set; }
    public string Detail { get; set; }

    public string ErrorMessage { get; private set; }

    /// <summary>
    /// State is set last, after the package is remembered, granted and logged. If the
    /// Purchase_Protection experiment value is positive, a protection window also starts.
    /// </summary>
    public void TriggerComplete()
    {
        PlatformConstants.PurchaseManager.LastPurchasedPackage = Package;

        Package.Grant();

        Package.LogSuccess(Source, Detail);

        State = PurchaseState.Complete;
        
        if (UserManager.Instance.GetExperiment("Purchase_Protection") > 0)
        {
            PlatformConstants.PurchaseManager.StartPurchaseProtection();
        }
    }

    public void TriggerError(string message)
    {
        PlatformConstants.PurchaseManager.LastCancelledPackage = Package;

        Package.LogFailure(Source, Detail, message);

        ErrorMessage = message;
        string fullMessage = "Purchase Attempt Failed: " + message;

        // For example, "USER CANCELED. (response: -1005:User cancelled)" lowercases to a listed
        // entry and is logged with Debug.Log.
        if (PURCHASE_ERROR_BLACKLIST.Contains(message.ToLowerInvariant()))
        {
            UnityEngine.Debug.Log(fullMessage);
        }
        else
        {
            UnityEngine.Debug.LogError(fullMessage);
        }

        State = PurchaseState.Error;
    }
}
