/*
 * Wraps Google Play in-app billing through the Prime31 plugin as one scene-wide instance.
 * Initialize decrypts the billing key from a resource, starts billing and queries the inventory.
 * It caches the purchase list and the SKU prices that the price getters and UntreatedReceipt read.
 * Purchase calls the server prepurchase API, runs the store purchase and then Receipt. Receipt
 * sends the store's purchase JSON and signature to the server, then consumes the product on
 * success or on an already-processed reply. Each step subscribes plugin events, waits on local
 * next/error flags and then unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AssetBundles;
using Prime31;
using Caltenex.WebNetwork;
using Tiger.OutGame;
using System.Linq;

namespace Tiger.Common
{
    public class StoreManager : MonoBehaviour
    {
        /// <summary>
        /// Set by the first Awake. A later instance destroys only its StoreManager component, so
        /// its GameObject stays alive.
        /// </summary>
        public static StoreManager Instance { get; private set; }
        private bool m_initialized = false;
        /// <summary>
        /// Purchases from the inventory reply in Initialize, and only that reply assigns it. It
        /// stays null until the query succeeds, and UntreatedReceipt's loop needs it to be
        /// non-null.
        /// </summary>
        private List<GooglePurchase> m_purchases = null;
        private string m_developer_payload = null;
        /// <summary>
        /// Store SKU details keyed by product ID and filled by SetSkuInfo from the inventory query.
        /// A later entry for the same ID replaces the earlier one.
        /// </summary>
        private Dictionary<string, GoogleSkuInfo> _skuInfo = new Dictionary<string, GoogleSkuInfo>();
        private enum PurchaseState
        {
            None,   //何もないよ
            Prepurchase,    //購入前処理
            PurchaseProduct,    //GooglePlay決済処理
            Receipt,    //決済処理終了
            CashpointPurchase,  //サーバー決済処置
            ConsumeProduct,     //消費処理
        }

        /// <summary>
        /// Step of the running purchase flow. It goes back to None only when ConsumeProduct
        /// succeeds, so a failed step leaves it at that step.
        /// </summary>
        private PurchaseState _purchaseState = PurchaseState.None;

        void Awake()
        {
            if (Instance != null) {
                Destroy(this);
                return;
            }
            Instance = this;
        }

        /// <summary>
        /// Returns the store's formatted price for a cached product. Otherwise it falls back to the
        /// given cost as a plain number string, so an unknown ID with cost 120 gives "120".
        /// </summary>
        public string GetCost(string product_id, int cost)
        {
            GoogleSkuInfo info;
            if (_skuInfo.TryGetValue(product_id, out info)) {
                return info.price;
            }
            return cost.ToString();
        }

        /// <summary>
        /// Converts the store's micro-unit price to a currency amount: 1200000000 micros gives
        /// 1200.0. Products with no cached SKU give 0.
        /// </summary>
        public double GetCostDouble(string product_id)
        {
            GoogleSkuInfo info;
            if (_skuInfo.TryGetValue(product_id, out info)) {
                return info.priceAmountMicros / 1000000.0;
            }
            return 0;
        }
        /// <summary>
        /// Returns the currency of whichever SKU the dictionary enumerates first, so the result
        /// fits every product only when all SKUs share one currency. Returns an empty string before
        /// any SKU info is loaded.
        /// </summary>
        public string GetCurrencyCode()
        {
            foreach (var item in _skuInfo.Values) {
                return item.priceCurrencyCode;
            }
            return string.Empty;
        }
        /// <summary>
        /// Purchase clears this field at its start, before the payload goes to the store.
        /// </summary>
        public void SetDeveloperPayload(string developer_payload)
        {
            m_developer_payload = developer_payload;
        }
        private void SetSkuInfo(GoogleSkuInfo info)
        {
            GoogleSkuInfo old_info;
            if (_skuInfo.TryGetValue(info.productId, out old_info)) {
                _skuInfo[info.productId] = info;
            }else {
                _skuInfo.Add(info.productId, info);
            }
        }
        /// <summary>
        /// The steps must succeed in order. On either failure, failed gets the plugin's message,
        /// succeeded is not called and m_initialized stays false. The block object is cleared on
        /// every exit.
        /// </summary>
        public IEnumerator Initialize(string[] products, Action succeeded = null, Action<string> failed = null)
        {
            GameControl.SetBlockObject(gameObject);
            // The resource name comes from running a fixed string through the asset-bundle cipher.
            // The loaded bytes are then decrypted the same way to give the key text for
            // GoogleIAB.init.
            string file_name = AssetBundleManager.Decrypt.Transform("publickey", brivovio.TBCryptoAES.Mode.Encrypt);
            var req = Resources.LoadAsync(file_name, typeof(TextAsset));
            yield return new WaitUntil(() =>
            {
                return req.isDone;
            });
            TextAsset file = req.asset as TextAsset;
            var bytes = AssetBundleManager.Decrypt.Transform(file.bytes, brivovio.TBCryptoAES.Mode.Decrypt);
            var key = System.Text.Encoding.UTF8.GetString(bytes);

            // Flags set by the plugin callbacks and polled by WaitUntil, which turns the
            // event-based plugin API into sequential coroutine steps.
            bool next = false;
            bool error = false;
            Action local_succeeded = () =>
            {
                next = true;
            };
            Action<string> local_failed = (log) =>
            {
                if (failed != null) {
                    failed(log);
                }
                error = true;
            };

            GoogleIABManager.billingSupportedEvent += local_succeeded;
            GoogleIABManager.billingNotSupportedEvent += local_failed;
            GoogleIAB.init(key);
            yield return new WaitUntil(() => next || error);
            // Handlers are removed after the wait so later billing events no longer reach this
            // coroutine's closures.
            GoogleIABManager.billingSupportedEvent -= local_succeeded;
            GoogleIABManager.billingNotSupportedEvent -= local_failed;
            if (error) {
                GameControl.SetBlockObject(null);
                yield break;
            }

            // The flags are reset so the inventory wait cannot pass on the billing step's result.
            next = false;
            error = false;
            Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventory_succeeded = (res_purchases, res_skus) =>
            {
                m_purchases = res_purchases;
                var skus = res_skus;

                skus.ForEach((info) =>
                {
                    SetSkuInfo(info);
                });
                Prime31.Utils.logObject(m_purchases);
                Prime31.Utils.logObject(skus);
                next = true;
            };
            Action<string> queryInventory_failed = (log) =>
            {
                if (failed != null) {
                    failed(log);
                }
                error = true;
            };

            GoogleIABManager.queryInventorySucceededEvent += queryInventory_succeeded;
            GoogleIABManager.queryInventoryFailedEvent += queryInventory_failed;
            GoogleIAB.queryInventory(products);
            yield return new WaitUntil(() => next || error);
            GoogleIABManager.queryInventorySucceededEvent -= queryInventory_succeeded;
            GoogleIABManager.queryInventoryFailedEvent -= queryInventory_failed;
            if (error) {
                GameControl.SetBlockObject(null);
                yield break;
            }

            if (succeeded != null) {
                succeeded();
            }
            m_initialized = true;
            GameControl.SetBlockObject(null);
        }
        /// <summary>
        /// Sets the block object, then runs the server prepurchase, the store purchase and Receipt
        /// in that order. succeeded receives the server's shop data from Receipt. failed is wired
        /// only to a store purchase failure.
        /// </summary>
        public IEnumerator Purchase(string productId, Action<NwoCashpointshop> succeeded = null, Action<string> failed = null)
        {
            if (!m_initialized) {
                yield break;
            }

            GameControl.SetBlockObject(gameObject);

            bool error = false;
            bool next = false;
            GooglePurchase purchase = null;
            // Discards any payload set through SetDeveloperPayload, so purchaseProduct below gets
            // an empty payload.
            m_developer_payload = string.Empty;


            //== ProcessStart ==//
            _purchaseState = PurchaseState.Prepurchase;
            // Only the third callback is supplied. It marks an error, which ends the coroutine
            // before the store purchase starts.
            yield return ApiControl.CashpointPrepurchase(productId, null, (res) =>
            {
                error = true;
                return;
            } );
            if (error) { yield break; }
            error = false;
            
            //ここから課金処理
            Action<string, string> json = (purchaseData, signature) =>
            {
                return;
            };
            // Keeps the purchase for Receipt. When the product's SKU is cached, it reports revenue
            // to Adjust in currency units (micros / 1,000,000), with the store order ID as the
            // transaction ID.
            Action<GooglePurchase> purchase_succeeded = (res_purchase) =>
            {
                purchase = res_purchase;
                var tk_event = new com.adjust.sdk.AdjustEvent("ADJUST_EVENT_TOKEN");
                GoogleSkuInfo info;
                if (_skuInfo.TryGetValue(productId, out info)) {
                    double totalMoney = info.priceAmountMicros / 1000000.0;
                    tk_event.setRevenue(totalMoney, GetCurrencyCode());
                    tk_event.setTransactionId(purchase.orderId);

                    com.adjust.sdk.Adjust.trackEvent(tk_event);
                }
                //次の処理にいっていい
                next = true;
            };
            Action<string, int> purchase_failed = (log, response) =>
            {
                if (failed != null) {
                    failed(log);
                }
                error = true;
            };

            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += json;
            GoogleIABManager.purchaseSucceededEvent += purchase_succeeded;
            GoogleIABManager.purchaseFailedEvent += purchase_failed;
            
            //Android 課金処理開始
            //Google Pay処理開始
            _purchaseState = PurchaseState.PurchaseProduct;
            // The result arrives through the three events subscribed above, and one of them ends
            // the wait below.
            GoogleIAB.purchaseProduct(productId, m_developer_payload);

            yield return new WaitUntil(() => next || error);
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= json;
            GoogleIABManager.purchaseSucceededEvent -= purchase_succeeded;
            GoogleIABManager.purchaseFailedEvent -= purchase_failed;

            if (error) {
                GameControl.SetBlockObject(null);
                yield break;
            }

            //== Receipt ==//
            _purchaseState = PurchaseState.Receipt;
            // Receipt gets no failure callback here, so a consume failure does not reach this
            // method's failed.
            yield return Receipt(purchase, succeeded, null);

            GameControl.SetBlockObject(null);
        }

        /// <summary>
        /// Returns the product IDs of the purchases cached by Initialize, or null before the
        /// inventory query succeeds. Purchases consumed since then remain in the list.
        /// </summary>
        public string[] GetUntreatedReceiptId()
        {
            if(m_purchases != null) {
                return m_purchases.Select(a => a.productId).ToArray();
            }
            return null;
        }

        /// <summary>
        /// Sends each cached purchase to the server in turn through Receipt and collects the shop
        /// data returned for each. An error reported through the callback stops the loop, and
        /// succeeded is then skipped.
        /// </summary>
        public IEnumerator UntreatedReceipt(Action<List<NwoCashpointshop>> succeeded = null, Action<string> failed = null)
        {
            GameControl.SetBlockObject(gameObject);

            var result = new List<NwoCashpointshop>();
            // Appends results in the order the server calls succeed.
            Action<NwoCashpointshop> setter = (nwo) => { result.Add(nwo); };
            foreach (var purchase in m_purchases) {
                bool error = false;
                yield return Receipt(purchase, setter, (msg) =>
                {
                    if (failed != null) {
                        failed(msg);
                    }
                    error = true;
                });

                if (error) {
                    GameControl.SetBlockObject(null);
                    yield break;
                }
            }

            if (succeeded != null) {
                succeeded(result);
            }

            GameControl.SetBlockObject(null);
        }

        /// <summary>
        /// On success, the server-call handler starts ConsumeProduct as its own coroutine without
        /// waiting for it, then passes the shop data to succeeded. On error, only the
        /// already-processed result code leads to consumption; any other error ends with nothing
        /// consumed.
        /// </summary>
        private IEnumerator Receipt(GooglePurchase purchase, Action<NwoCashpointshop> succeeded, Action<string> failed)
        {
            //== CashpointPurchase ==//
            _purchaseState = PurchaseState.CashpointPurchase;
            //サーバーとの通信
            yield return ApiControl.CashpointPurchase(purchase.originalJson, purchase.signature,
                (result) =>
                {
                    //成功

                    //=== ConsumeStart ===//
                    _purchaseState = PurchaseState.ConsumeProduct;
                    StartCoroutine(ConsumeProduct(purchase, failed));

                    //決済完了
                    if (succeeded != null) {
                        succeeded(result.response.replace.cash_point_shop);
                    }
                },
                (err) =>
                {
                    //失敗
                    if (err.ResultCode == ApiCashpointGooglepurchase.RESULT_CODE.ERROR_GOOGLE_PURCHASE_ALREADY_PROCESSED)
                    {
                        StartCoroutine(ConsumeProduct(purchase, failed));
                    }
                }
            );
        }

        /// <summary>
        /// Consumes the purchase in the store, using the same subscribe-wait-unsubscribe pattern as
        /// the other steps. failed receives the plugin's message, and only success resets
        /// _purchaseState to None.
        /// </summary>
        private IEnumerator ConsumeProduct(GooglePurchase purchase, Action<string> failed)
        {
            bool error = false;
            bool next = false;


            Action<GooglePurchase> consume_succeeded = (res_purchase) =>
            {
                next = true;
            };
            GoogleIABManager.consumePurchaseSucceededEvent += consume_succeeded;

            Action<string> consume_failed = (log) =>
            {
                if (failed != null) {
                    failed(log);
                }
                error = true;
            };
            GoogleIABManager.consumePurchaseFailedEvent += consume_failed;

            GoogleIAB.consumeProduct(purchase.productId);

            yield return new WaitUntil(() => next || error);

            GoogleIABManager.consumePurchaseSucceededEvent -= consume_succeeded;
            GoogleIABManager.consumePurchaseFailedEvent -= consume_failed;

            if (error) {
                yield break;
            }

            //＝＝＝ END ＝＝＝//
            _purchaseState = PurchaseState.None;
        }
    }

}
