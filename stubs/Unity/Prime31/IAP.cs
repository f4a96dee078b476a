// Stand-in for Prime31 IAP Combo: the store knows the requested products; a purchase fails (nothing is paid) unless a test set AllowNextPurchase.
using System;
using System.Collections.Generic;
using System.Linq;
using Google;

public static class IAP
{
	public class TransactionResult
	{
		public string ProductId { get; internal set; }
	}

	private static readonly List<IAPProduct> products = new List<IAPProduct>();
	private static int orderCount;

	public static bool AllowNextPurchase;

	public static List<GooglePurchase> androidPurchasedItems = new List<GooglePurchase>();

	public static void init(string androidPublicKey, UnityEngine.MonoBehaviour runner)
	{
		UnityEngine.Debug.Log("[IAP] init");
	}

	/// <summary>
	/// Every Android SKU asked for becomes a known product with no other data; iOS identifiers are
	/// ignored.
	/// </summary>
	public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
	{
		foreach (string sku in androidSkus ?? new string[0])
		{
			if (!products.Any(p => p.productId == sku))
			{
				products.Add(new IAPProduct { productId = sku });
			}
		}
		var answer = products.Where(p => androidSkus != null && androidSkus.Contains(p.productId)).ToList();
		if (completionHandler != null)
		{
			completionHandler(answer);
		}
	}

	public static void purchaseConsumableProduct(string productId, Action<bool, TransactionResult, string> completionHandler)
	{
		string error = null;
		if (!products.Any(p => p.productId == productId))
		{
			error = "Item unavailable: " + productId;
		}
		else if (!AllowNextPurchase)
		{
			error = "Purchase of " + productId + " cancelled: nothing was paid";
		}
		if (error != null)
		{
			UnityEngine.Debug.Log("[IAP] " + error);
			if (completionHandler != null)
			{
				completionHandler(false, null, error);
			}
			return;
		}
		AllowNextPurchase = false;
		orderCount++;
		string orderId = "GPA.0000-0000-0000-" + orderCount.ToString("00000");
		string receipt = MiniJSON.Json.Serialize(new Dictionary<string, object>
		{
			{ "orderId", orderId },
			{ "productId", productId },
			{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() },
			{ "purchaseState", 0 },
			{ "purchaseToken", Guid.NewGuid().ToString("N") },
		});
		UnityEngine.Debug.Log("[IAP] Purchased " + productId + " (" + orderId + ")");
		// The signature passed with the receipt is always empty.
		GoogleIABManager.RaisePurchaseCompleteAwaitingVerification(receipt, string.Empty);
		if (completionHandler != null)
		{
			completionHandler(true, new TransactionResult { ProductId = productId }, null);
		}
	}

	/// <summary>
	/// Only removes a matching entry from androidPurchasedItems, which purchaseConsumableProduct
	/// never fills, so consuming a fresh purchase reports it not owned.
	/// </summary>
	public static void consumeProduct(string productId, Action<bool, TransactionResult, string> completionHandler)
	{
		GooglePurchase owned = androidPurchasedItems.FirstOrDefault(p => p.productId == productId);
		if (owned != null)
		{
			androidPurchasedItems.Remove(owned);
		}
		if (completionHandler != null)
		{
			completionHandler(owned != null, owned != null ? new TransactionResult { ProductId = productId } : null, owned != null ? null : "Item not owned: " + productId);
		}
	}
}
