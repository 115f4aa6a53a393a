// Stand-in for the Google Play in-app billing plug-in (prime31's GoogleIAB / GoogleIABManager, Google Play
// billing, not rebuilt): a plain local stand-in with no network and no store. Billing answers unpaid: init
// reports billing supported; queryInventory answers each requested id with no purchases and no price;
// purchaseProduct is declined; consumeProduct succeeds. Events are raised at once, before the call returns.
using System;
using System.Collections.Generic;

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public string productId;
	public GooglePurchaseState purchaseState;
	public string originalJson;
	public string signature;
}

public class GoogleSkuInfo
{
	public string productId;
	public string title;
	public string description;
	public string price;
	public string priceCurrencyCode;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null)
		{
			billingSupportedEvent();
		}
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
		{
			queryInventorySucceededEvent(purchases, skus);
		}
	}

	internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
	{
		if (purchaseSucceededEvent != null)
		{
			purchaseSucceededEvent(purchase);
		}
	}

	internal static void RaisePurchaseFailed(string error, int response)
	{
		if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(error, response);
		}
	}

	internal static void RaiseConsumePurchaseSucceeded(GooglePurchase purchase)
	{
		if (consumePurchaseSucceededEvent != null)
		{
			consumePurchaseSucceededEvent(purchase);
		}
	}
}

public static class GoogleIAB
{
	/// <summary>Only a test sets this (nothing in src/ or player/ may): purchases then succeed.</summary>
	public static bool testPaymentsSucceed;

	static bool logging;
	static bool autoVerifySignatures;
	static int orderCounter;

	/// <summary>
	/// publicKey is ignored, and nothing here checks a signature against it.
	/// </summary>
	public static void init(string publicKey)
	{
		Log("init");
		GoogleIABManager.RaiseBillingSupported();
	}

	public static void enableLogging(bool shouldEnable)
	{
		logging = shouldEnable;
	}

	/// <summary>
	/// Stored only: no purchase is verified, whatever this is set to.
	/// </summary>
	public static void setAutoVerifySignatures(bool shouldVerify)
	{
		autoVerifySignatures = shouldVerify;
	}

	/// <summary>
	/// Title and description are the id itself, and the currency is always USD rather than the
	/// store's own values.
	/// </summary>
	public static void queryInventory(string[] skus)
	{
		Log("queryInventory of " + skus.Length + " ids");
		List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
		foreach (string sku in skus)
		{
			GoogleSkuInfo info = new GoogleSkuInfo();
			info.productId = sku;
			info.title = sku;
			info.description = sku;
			info.price = null;
			info.priceCurrencyCode = "USD";
			infos.Add(info);
		}
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), infos);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		if (!testPaymentsSucceed)
		{
			Log("purchaseProduct " + sku + ": declined");
			GoogleIABManager.RaisePurchaseFailed("Payment declined: billing stand-in", 6);
			return;
		}
		Log("purchaseProduct " + sku + ": paid (test)");
		orderCounter++;
		Dictionary<string, object> receipt = new Dictionary<string, object>();
		receipt["orderId"] = "stand-in-order-" + orderCounter;
		receipt["productId"] = sku;
		receipt["purchaseTime"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
		receipt["purchaseState"] = 0;
		receipt["developerPayload"] = developerPayload;
		receipt["purchaseToken"] = "stand-in-token-" + orderCounter;
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = sku;
		purchase.purchaseState = GooglePurchase.GooglePurchaseState.Purchased;
		purchase.originalJson = Facebook.MiniJSON.Json.Serialize(receipt);
		purchase.signature = "stand-in-signature-" + orderCounter;
		GoogleIABManager.RaisePurchaseSucceeded(purchase);
	}

	/// <summary>
	/// Succeeds for any id, owned or not, and never raises consumePurchaseFailedEvent. The reported
	/// purchase carries no receipt JSON or signature.
	/// </summary>
	public static void consumeProduct(string sku)
	{
		Log("consumeProduct " + sku);
		GooglePurchase purchase = new GooglePurchase();
		purchase.productId = sku;
		purchase.purchaseState = GooglePurchase.GooglePurchaseState.Purchased;
		GoogleIABManager.RaiseConsumePurchaseSucceeded(purchase);
	}

	static void Log(string message)
	{
		if (logging)
		{
			UnityEngine.Debug.Log("GoogleIAB stand-in: " + message);
		}
	}
}
