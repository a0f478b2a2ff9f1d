// Stand-in for Prime31's Google IAB plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). There is no store here: billing answers unpaid. Init reports billing supported,
// the inventory holds no purchase and no product details, a purchase fails and a consume fails,
// unless a test's own call has put a purchase in testPurchases.
using System;
using System.Collections.Generic;

namespace Prime31
{
	public class GooglePurchase
	{
		public string productId;
		public string orderId;
		public string originalJson;
		public string signature;
	}

	public class GoogleSkuInfo
	{
		public string productId;
		public string price;
		public long priceAmountMicros;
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
			if (billingSupportedEvent != null) billingSupportedEvent();
		}

		internal static void RaiseBillingNotSupported(string error)
		{
			if (billingNotSupportedEvent != null) billingNotSupportedEvent(error);
		}

		internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
		{
			if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(purchases, skus);
		}

		internal static void RaiseQueryInventoryFailed(string error)
		{
			if (queryInventoryFailedEvent != null) queryInventoryFailedEvent(error);
		}

		internal static void RaisePurchaseSucceeded(GooglePurchase purchase)
		{
			if (purchaseCompleteAwaitingVerificationEvent != null) purchaseCompleteAwaitingVerificationEvent(purchase.originalJson, purchase.signature);
			if (purchaseSucceededEvent != null) purchaseSucceededEvent(purchase);
		}

		internal static void RaisePurchaseFailed(string error, int response)
		{
			if (purchaseFailedEvent != null) purchaseFailedEvent(error, response);
		}

		internal static void RaiseConsumeSucceeded(GooglePurchase purchase)
		{
			if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(purchase);
		}

		internal static void RaiseConsumeFailed(string error)
		{
			if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error);
		}
	}

	public static class GoogleIAB
	{
		// Store billing response codes used in the answers below.
		const int BILLING_RESPONSE_RESULT_USER_CANCELED = 1;
		const int BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED = 8;

		// Purchases the store would hold for this user. Empty unless a test adds one.
		public static readonly List<GooglePurchase> testPurchases = new List<GooglePurchase>();

		static bool initialized;

		public static void init(string publicKey)
		{
			if (string.IsNullOrEmpty(publicKey))
			{
				GoogleIABManager.RaiseBillingNotSupported("no public key");
				return;
			}
			initialized = true;
			GoogleIABManager.RaiseBillingSupported();
		}

		public static void queryInventory(string[] skus)
		{
			if (!initialized)
			{
				GoogleIABManager.RaiseQueryInventoryFailed("billing is not set up");
				return;
			}
			// Product details come from the store, which is not here: the list stays empty.
			var owned = testPurchases.FindAll(p => skus != null && Array.IndexOf(skus, p.productId) >= 0);
			GoogleIABManager.RaiseQueryInventorySucceeded(owned, new List<GoogleSkuInfo>());
		}

		public static void purchaseProduct(string sku, string developerPayload)
		{
			var purchase = initialized ? testPurchases.Find(p => p.productId == sku) : null;
			if (purchase == null)
			{
				GoogleIABManager.RaisePurchaseFailed("purchase not completed: " + sku, BILLING_RESPONSE_RESULT_USER_CANCELED);
				return;
			}
			GoogleIABManager.RaisePurchaseSucceeded(purchase);
		}

		public static void consumeProduct(string sku)
		{
			var purchase = testPurchases.Find(p => p.productId == sku);
			if (purchase == null)
			{
				GoogleIABManager.RaiseConsumeFailed("item not owned: " + sku + " (" + BILLING_RESPONSE_RESULT_ITEM_NOT_OWNED + ")");
				return;
			}
			testPurchases.Remove(purchase);
			GoogleIABManager.RaiseConsumeSucceeded(purchase);
		}
	}
}
