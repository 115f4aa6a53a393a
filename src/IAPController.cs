/*
 * Wraps the Google Play billing plugin in a singleton MonoBehaviour. On start it attaches handlers
 * to the plugin's events, initialises billing and queries the configured Android product IDs,
 * caching the returned SKU details in m_ProductList. A purchase starts only for a cached product,
 * and the caller's callback is held until a success or failure event answers it and clears it.
 * Unconsumed purchases that an inventory query reports are consumed or kept, and m_purchasedItemID
 * with m_purchaseFromStore tell the consume handler which path produced a consume.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

public class IAPController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; the static price helpers dereference it, so they throw NullReferenceException
    /// if called before any instance has woken.
    /// </summary>
    public static IAPController instance;

    public string[] iOSProductIds;
    public string[] androidProductIds;

    /// <summary>
    /// Parallel to androidProductIds: the price at index i belongs to the ID at index i, so this
    /// array must be at least as long as androidProductIds wherever a match can occur.
    /// </summary>
    public int[] pricesInCents;

    /// <summary>
    /// IDs queried at start; RefreshRequestedProductData falls back to them while no SKU details
    /// are cached.
    /// </summary>
    private string[] m_cachedProductIDs;
    private bool m_sdkEnabled = false;
    /// <summary>
    /// Read by consumeSuccessEvent: true means the consume belongs to a fresh store purchase, false
    /// means an old unconsumed one found by an inventory query; an empty or null m_purchasedItemID
    /// makes that handler ignore the consume.
    /// </summary>
    private bool m_purchaseFromStore = false;
    private string m_purchasedItemID;
    private string m_userID = "none";
    /// <summary>
    /// Callback of the purchase in progress; each handler that answers it sets it back to null, so
    /// every PurchaseProduct call gets at most one answer.
    /// </summary>
    private Action<bool, string> m_activeCallbackForPurchase;
    /// <summary>
    /// SKU details keyed by product ID, filled only by itemDataRequestFinishedEvent; an ID absent
    /// here cannot be purchased.
    /// </summary>
    private Dictionary<string, GoogleSkuInfo> m_ProductList = new Dictionary<string, GoogleSkuInfo>();

    // Android Purchase Properties
    public static string s_lastPurchaseReceipt = string.Empty;
    /// <summary>
    /// Details of the latest successful purchase for other code to read: cleared when a purchase
    /// starts and filled by PurchaseSuccessfulEvent, so they stay empty after a failed attempt.
    /// </summary>
    public static string s_lastPurchaseSignature = string.Empty;
    public static GooglePurchase s_lastPurchaseObject;
    public static GoogleSkuInfo s_lastPurchaseProduct;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        AndroidStart();
    }

    void Update()
    {
    }

    public void PurchaseProduct(string sku, Action<bool,string> callback)
    {
        AndroidPurchaseProduct(sku, callback);
    }

    public void RestorePurchases(Action<bool,string> callback)
    {
        AndroidRestorePurchases(callback);
    }

    /// <summary>
    /// Case-sensitive linear search of androidProductIds that returns the cents at the same index,
    /// or 0 when the SKU is not listed. With IDs {"coins", "removeads"} and prices {99, 299},
    /// "removeads" gives 299 and "gems" gives 0.
    /// </summary>
    public static int GetUSDIntPriceFor( string sku )
    {
        string[] productIds = instance.androidProductIds;
        for( int i = 0; i < productIds.Length; i++ )
        {
            if( productIds[i].Equals( sku ) )
            {
                return instance.pricesInCents[ i ];
            }
        }

        return 0;
    }

    // -----------------------------------------------------------------
    // Android Purchase Service
    // -----------------------------------------------------------------

    private void AndroidStart()
    {
        // Handlers are attached before init and the first inventory query, so the events those
        // calls raise have listeners.
        GoogleIABManager.queryInventoryFailedEvent += itemDataRequestFailedEvent;
        GoogleIABManager.queryInventorySucceededEvent += itemDataRequestFinishedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompletedAwaitingVerificationEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.purchaseSucceededEvent += PurchaseSuccessfulEvent;
        GoogleIABManager.billingSupportedEvent += onSdkAvailableEvent;
        GoogleIABManager.billingNotSupportedEvent += onSdkNotAvailableEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumeFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumeSuccessEvent;

        LogIn();

        // Caching the products preemptively, and storing the cache, should be enough for initialization
        m_cachedProductIDs = androidProductIds;
        // The answer arrives later through itemDataRequestFinishedEvent, so HasProductDataFor
        // stays false until then.
        RequestProductData( m_cachedProductIDs );
    }

    private void AndroidPurchaseProduct(string ProductId, Action<bool,string> callback)
    {
        // For an uncached SKU the method fails at once through the callback and re-queries
        // inventory; the callback is not kept, so the caller must try again after the query
        // returns.
        if( !HasProductDataFor( ProductId ) )
        {
            RefreshRequestedProductData();

            var reason = string.Format("No Product Found with ID: {0}", ProductId);
            UnityEngine.Debug.LogWarning(reason);
            Debug.Log("[AndroidPurchaseService] product " + ProductId + " not found.");
            callback(false, reason);
        }
        else
        {
            Debug.Log("[AndroidPurchaseService] product " + ProductId + " found. Starting purchase...");

            // Only one pending callback is held; starting a second purchase before the first is
            // answered replaces it.
            m_activeCallbackForPurchase = callback;
            s_lastPurchaseReceipt = string.Empty;
            s_lastPurchaseSignature = string.Empty;
            s_lastPurchaseObject = null;
            s_lastPurchaseProduct = null;

            // Builds "dp-", a random int, "-" and the UTC tick count. Random.Range with int
            // arguments excludes its upper bound, so the int lies in [int.MinValue+1,
            // int.MaxValue-2]; the int -42 gives "dp--42-" followed by the ticks.
            string devPayload = "dp-" + Random.Range(int.MinValue + 1, int.MaxValue - 1).ToString() + "-" +
                DateTime.UtcNow.Ticks.ToString();

            GoogleIAB.purchaseProduct(ProductId, devPayload );
        }
    }

    private void AndroidRestorePurchases(Action<bool, string> callback)
    {
    }

    private bool PurchaseEnabled()
    {
        Debug.Log("[AndroidPurchaseService] PurchaseEnabled: " + m_sdkEnabled);
        return m_sdkEnabled;
    }

    /// <summary>
    /// Plugin logging is switched on only in non-live builds.
    /// </summary>
    private void LogIn()
    {
        GoogleIAB.init( "YOUR_GOOGLE_PLAY_LICENSE_KEY" );
        GoogleIAB.enableLogging( AnalyticsController.IsLiveVersion == false );
		GoogleIAB.setAutoVerifySignatures( true );
    }

    /// <summary>
    /// Scans every cached SKU's productId instead of looking up the key and keeps scanning after a
    /// match. itemId must not be null while anything is cached, because Equals is called on it.
    /// </summary>
    private bool HasProductDataFor(string itemId)
    {
        Debug.Log(string.Format("[AndroidPurchaseService] HasProductDataFor: ProductListLength: {0}", m_ProductList.Count));

        bool hasProductData = false;
        if (m_ProductList.Count > 0)
        {
            foreach (var productData in m_ProductList.Values)
            {
                if (itemId.Equals(productData.productId))
                {
                    hasProductData = true;
                }
            }
        }

        return hasProductData;
    }

    private GoogleSkuInfo GetProductDataFor(string itemId)
    {
        if (m_ProductList.Count > 0)
        {
            foreach (var productData in m_ProductList.Values)
            {
                if (itemId.Equals(productData.productId))
                {
                    return productData;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Re-queries the IDs already cached, or the start-up list while the cache is empty; either
    /// answer arrives asynchronously through the inventory events.
    /// </summary>
    private void RefreshRequestedProductData()
    {
        var allProductIds = new List<string>();
        if (m_ProductList.Count > 0)
        {
            foreach (var productData in m_ProductList.Values)
            {
                allProductIds.Add(productData.productId);
            }

            RequestProductData(allProductIds.ToArray());
        }
        else
        {
            RequestProductData(m_cachedProductIDs);
        }
    }

    public void RequestProductData(string[] ProductIds )
    {
        Debug.Log(string.Format("[AndroidPurchaseService] RequestProductData() ProductIDsLength: {0}", ProductIds.Length));
        GoogleIAB.queryInventory(ProductIds);
    }

    /// <summary>
    /// Null until the inventory query has cached the SKU; otherwise the price string the store
    /// returned.
    /// </summary>
    public static string GetDisplayPriceFor( string sku )
    {
        GoogleSkuInfo productInfo = instance.GetProductDataFor( sku );
        if( productInfo != null )
        {
            return productInfo.price;
        }

        return null;
    }
    // -----------------------------------------------------------------
    // Google IAB Event Handlers (Status reports for GoogleIAB commands)
    // -----------------------------------------------------------------

    private void itemDataRequestFailedEvent(string reason)
    {
        Debug.LogError(string.Format("[AndroidPurchaseService] [{0}] - {1}::itemDataRequestFailedEvent({2})", Time.time, GetType(), reason));
    }

    /// <summary>
    /// Each purchase that is still owned and unconsumed goes to ValidateSuccessAndWeNeedToConsume
    /// first, and only then is each SKU cached.
    /// </summary>
    private void itemDataRequestFinishedEvent(List<GooglePurchase> gPurchase, List<GoogleSkuInfo> gSkuInfo)
    {
        Debug.Log(string.Format("[AndroidPurchaseService] [{0}] - {1}::itemDataRequestFinishedEvent() - Found {2} Purchases and {3} Skus)", Time.time, GetType(), gPurchase.Count, gSkuInfo.Count));

        //Clear any items that have not NOT been consumed
        foreach (var purchase in gPurchase)
        {
            Debug.Log(string.Format("[AndroidPurchaseService] [{0}] - {1}::itemDataRequestFinishedEvent() - Found purchase: {2})", Time.time, GetType(), purchase.productId));
            ValidateSuccessAndWeNeedToConsume(purchase.productId);
        }

        foreach (var productData in gSkuInfo)
        {
            var productDictionary = new Dictionary<string, object>();
            productDictionary["productIdentifier"] = productData.productId;
            productDictionary["localizedTitle"] = productData.title;
            productDictionary["localizedDescription"] = productData.description;
            productDictionary["price"] = productData.price;
            productDictionary["currencyCode"] = productData.priceCurrencyCode;
            productDictionary["formattedPrice"] = productData.price;
            // An ID already cached keeps its first SkuInfo, so a later query does not update its
            // price or title; the check also stops Dictionary.Add from throwing ArgumentException
            // on a duplicate key.
            var addProduct = true;
            if (m_ProductList.Count > 0)
            {
                foreach (var product in m_ProductList.Values)
                {
                    if (product.productId == productData.productId)
                    {
                        addProduct = false;
                    }
                }
            }

            if (addProduct)
            {
                m_ProductList.Add(productData.productId, productData);
            }
            Debug.Log(string.Format("[AndroidPurchaseService] [{0}] - {1}::itemDataRequestFinishedEvent() - Found product: (id: {2}, price: {3} currencyCode: {4})", Time.time, GetType(), productData.productId, productData.price, productData.priceCurrencyCode));
        }
    }

    private void purchaseCompletedAwaitingVerificationEvent(string purchaseData, string signature)
    {
        Debug.Log(string.Format("[{0}] - {1}::purchaseCompletedAwaitingVerificationEvent({2}, {3}).  This is bad since we are not verifying purchases here.", Time.time, GetType(), purchaseData, signature));
        // Note: we are not valiating the purchaseData, which would mean this could be bogus
    }

    /// <summary>
    /// Answers and clears the pending callback, if any, then queries inventory again through
    /// RefreshRequestedProductData.
    /// </summary>
    private void purchaseFailedEvent(string reason, int returnCode)
    {
        Debug.Log(string.Format("[{0}] - {1}::purchaseFailedEvent({2}, {3})", Time.time, GetType(), reason, returnCode));

        if( m_activeCallbackForPurchase != null )
        {
            m_activeCallbackForPurchase( false, reason );
            m_activeCallbackForPurchase = null;
        }

        RefreshRequestedProductData();
    }

    private void PurchaseSuccessfulEvent(GooglePurchase receipt)
    {
        // Any state other than Purchased is reported as a failure with code -1 and the state's
        // name as the reason. For Purchased, the product must already be cached, because the
        // indexer throws KeyNotFoundException otherwise.
        if( receipt.purchaseState != GooglePurchase.GooglePurchaseState.Purchased )
        {
            purchaseFailedEvent( receipt.purchaseState.ToString(), -1 );
        }
        else
        {
            s_lastPurchaseObject = receipt;
            s_lastPurchaseReceipt = receipt.originalJson;
            s_lastPurchaseSignature = receipt.signature;
            s_lastPurchaseProduct = m_ProductList[receipt.productId];
            purchaseSuccessfulEventValidateSuccess(receipt.productId);
        }
    }

    //(iOS has a receipt validation step, complete the transaction == Android validate signature from the IAB
    private void purchaseSuccessfulEventValidateSuccess(string productId)
    {
        if (AnalyticsController.IsLiveVersion == false )
        {
            Debug.Log(string.Format("[{0}] - {1}::purchaseSuccessfulEventValidateSuccess({2})", Time.time, GetType(), productId));
        }

        m_purchasedItemID = productId;
        m_purchaseFromStore = true;

        if( !productId.EndsWith("removeads") )
        {
            AdsControllerNew.instance.DisableAds();
        }

        if( m_activeCallbackForPurchase != null )
        {
            m_activeCallbackForPurchase( true, null );
            m_activeCallbackForPurchase = null;  // Dissociate the callback so that we don't mix up responses from multiple purchases attempts with the same callback
        }
    }

    //(iOS has a receipt validation step, complete the transaction == Android validate signature from the IAB
    private void purchaseSuccessfulEventValidateFailed(string productId)
    {
		m_purchasedItemID = string.Empty;
        m_purchaseFromStore = true;

        purchaseFailedEvent("purchase failed to validate", -1);

        if (!productId.EndsWith("removeads"))
        {
            GoogleIAB.consumeProduct(productId);
        }

        // Failed to validate, but still handle the UI response as we did before
        if( m_activeCallbackForPurchase != null )
        {
            m_activeCallbackForPurchase( true, null );
            m_activeCallbackForPurchase = null;  // Dissociate the callback so that we don't mix up responses from multiple purchases attempts with the same callback
        }
    }

    //This is used when the response occurs during RequestItemData which means the product is not yet consumed
    private void ValidateSuccessAndWeNeedToConsume(string productId)
    {
        if (AnalyticsController.IsLiveVersion == false )
        {
            Debug.Log(string.Format("[AndroidPurchaseService] [{0}] - {1}::ValidateSuccessAndWeNeedToConsume({2})", Time.time, GetType(), productId));
        }

        // m_purchaseFromStore set to false makes the consume that follows only log, instead of
        // replaying a purchase.
        m_purchasedItemID = productId;

        m_purchaseFromStore = false;

        // A removeads purchase is never consumed, so it stays owned and turns ads off again each
        // time an inventory query finds it; all other products are consumed.
        if (productId.EndsWith("removeads"))
        {
            AdsControllerNew.instance.DisableAds();
        }
        else
        {
            GoogleIAB.consumeProduct(productId);
        }

        if (m_activeCallbackForPurchase != null)
        {
            m_activeCallbackForPurchase(true, null);
            m_activeCallbackForPurchase = null;  // Dissociate the callback so that we don't mix up responses from multiple purchases attempts with the same callback
        }
    }

    private void ValidateFailedButWeNeedToConsume(string productId)
    {
        m_purchasedItemID = string.Empty;
        m_purchaseFromStore = false;
        if (productId.EndsWith("removeads"))
        {
            GoogleIAB.consumeProduct(productId);
        }
    }

    /// <summary>
    /// A failed consume triggers no retry or callback; it is only logged in non-live builds.
    /// </summary>
    private void consumeFailedEvent(string reason)
    {
        if (AnalyticsController.IsLiveVersion == false )
        {
            Debug.Log(string.Format("[{0}] - {1}::consumeFailedEvent({2})", Time.time, GetType(), reason));
        }
    }

    /// <summary>
    /// With a non-empty m_purchasedItemID, a store purchase replays PurchaseSuccessfulEvent with
    /// the consume receipt, and an old purchase only logs. The ID is emptied last, after the replay
    /// has set it again, so a second consume with no new purchase is ignored.
    /// </summary>
    private void consumeSuccessEvent(GooglePurchase receipt)
    {
        if ((m_purchasedItemID != null) && (m_purchasedItemID != string.Empty))
        {
            if (m_purchaseFromStore)
            {
                PurchaseSuccessfulEvent( receipt );
            }
            else
            {
                consumeSuccessNotFromStore(receipt.productId);
            }
        }

        m_purchasedItemID = string.Empty;
    }

    private void consumeSuccessNotFromStore(string productId)
    {
        if (AnalyticsController.IsLiveVersion == false )
        {
            Debug.Log(string.Format("[{0}] - {1}::consumeSuccessEventValidateSuccess({2})", Time.time, GetType(), productId));
        }
    }

    private void onSdkAvailableEvent()
    {
        m_sdkEnabled = true;
    }

    private void onSdkNotAvailableEvent(string reason)
    {
        m_sdkEnabled = false;
    }
}
