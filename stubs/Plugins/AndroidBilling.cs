// Stand-in for the Android Native billing plug-in (Stan's Assets): the store connects, but every purchase is answered unpaid.
using System;
using System.Collections.Generic;
using UnityEngine;

public class BillingResult {
    public bool isSuccess { get; private set; }
    public string message { get; private set; }
    public GooglePurchaseTemplate purchase { get; private set; }

    public BillingResult(bool success, string message, GooglePurchaseTemplate purchase = null) {
        isSuccess = success;
        this.message = message;
        this.purchase = purchase;
    }
}

public class GooglePurchaseTemplate {
    public string SKU;
    public string originalJson;
    public string signature;
}

public class AndroidInventory {
    private readonly List<GooglePurchaseTemplate> _purchases = new List<GooglePurchaseTemplate>();
    public List<GooglePurchaseTemplate> purchases { get { return _purchases; } }

    public GooglePurchaseTemplate Find(string sku) {
        return _purchases.Find(p => p.SKU == sku);
    }
}

public class AndroidInAppPurchaseManager : SA_Singleton<AndroidInAppPurchaseManager> {
    public const string UnpaidMessage = "Billing unavailable: purchase not completed";

    public static Action<BillingResult> ActionBillingSetupFinished;
    public static Action<BillingResult> ActionProductPurchased;
    public static Action<BillingResult> ActionProductConsumed;
    public static Action<BillingResult> ActionRetrieveProducsFinished;

    // The account's owned purchases (outlive the manager object).
    private static readonly AndroidInventory _inventory = new AndroidInventory();
    public static readonly List<string> Calls = new List<string>();
    public static bool IsConnected { get; private set; }

    // TEST HOOKS (nothing in the game or the example sets them).
    // When true, the next purchase(SKU) is answered paid and the purchase is put in the inventory; reset after one use.
    public static bool TestPaysNextPurchase;

    // Puts an owned purchase in the inventory (for restore tests).
    public static GooglePurchaseTemplate TestAddOwned(string sku) {
        GooglePurchaseTemplate p = MakePurchase(sku);
        _inventory.purchases.Add(p);
        return p;
    }

    // Clears inventory, calls, hooks, connection and the four callbacks (ShopManager subscribes again in Start).
    public static void TestReset() {
        _inventory.purchases.Clear();
        Calls.Clear();
        TestPaysNextPurchase = false;
        IsConnected = false;
        ActionBillingSetupFinished = null;
        ActionProductPurchased = null;
        ActionProductConsumed = null;
        ActionRetrieveProducsFinished = null;
    }

    private struct Pending {
        public int frame;
        public Func<Action<BillingResult>> callback;
        public BillingResult result;
    }

    private readonly List<Pending> pending = new List<Pending>();

    public AndroidInventory inventory { get { return _inventory; } }

    /// <summary>
    /// The key is ignored and no store is contacted: the stub only marks itself connected and
    /// reports success a frame later, whereas the plug-in sets up billing with Google Play.
    /// </summary>
    public void loadStore(string base64EncodedPublicKey) {
        Calls.Add("loadStore");
        IsConnected = true;
        Answer(() => ActionBillingSetupFinished, new BillingResult(true, "Billing set up"));
    }

    public void addProduct(string SKU) {
        Calls.Add("addProduct(" + SKU + ")");
    }

    /// <summary>
    /// No Google Play purchase flow is opened; unless the test hook is set, every call is answered
    /// a frame later with a failed result carrying UnpaidMessage.
    /// </summary>
    public void purchase(string SKU) {
        Calls.Add("purchase(" + SKU + ")");
        if (TestPaysNextPurchase) {
            TestPaysNextPurchase = false;
            GooglePurchaseTemplate p = MakePurchase(SKU);
            _inventory.purchases.Add(p);
            Debug.Log("[Billing] purchase " + SKU + ": paid (test hook)");
            Answer(() => ActionProductPurchased, new BillingResult(true, "Purchase completed (test)", p));
            return;
        }
        Debug.Log("[Billing] purchase " + SKU + ": " + UnpaidMessage);
        Answer(() => ActionProductPurchased, new BillingResult(false, UnpaidMessage));
    }

    /// <summary>
    /// No store is queried: a successful answer only counts the purchases held in the local static
    /// inventory, and the answer fails until loadStore has run.
    /// </summary>
    public void retrieveProducDetails() {
        Calls.Add("retrieveProducDetails");
        BillingResult r = IsConnected
            ? new BillingResult(true, _inventory.purchases.Count + " owned purchase(s)")
            : new BillingResult(false, "Billing not set up");
        Answer(() => ActionRetrieveProducsFinished, r);
    }

    public void consume(string SKU) {
        Calls.Add("consume(" + SKU + ")");
        GooglePurchaseTemplate p = _inventory.Find(SKU);
        if (p != null) {
            _inventory.purchases.Remove(p);
        }
        Answer(() => ActionProductConsumed, p != null
            ? new BillingResult(true, "Consumed " + SKU, p)
            : new BillingResult(false, "Item not owned: " + SKU));
    }

    private static GooglePurchaseTemplate MakePurchase(string sku) {
        return new GooglePurchaseTemplate {
            SKU = sku,
            originalJson = "{\"productId\":\"" + sku + "\",\"purchaseState\":0}",
            signature = "test"
        };
    }

    // Answers arrive on a later frame (as the plug-in's messages do), read from the callback field at delivery time.
    private void Answer(Func<Action<BillingResult>> callback, BillingResult result) {
        pending.Add(new Pending { frame = Time.frameCount, callback = callback, result = result });
    }

    private void Update() {
        List<Pending> due = pending.FindAll(p => p.frame < Time.frameCount);
        pending.RemoveAll(p => p.frame < Time.frameCount);
        foreach (Pending p in due) {
            Action<BillingResult> handler = p.callback();
            if (handler == null) {
                continue;
            }
            try {
                handler(p.result);
            } catch (Exception e) {
                Debug.LogException(e);
            }
        }
    }
}
