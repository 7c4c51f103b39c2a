/*
 * Sells and delivers in-app products. Start registers every product ID built from InAppList with
 * the Android billing plugin, subscribes to its events and loads the store. A purchase event
 * stores the encrypted SKU in inappItem and sends the receipt through ReceiptVerification.
 * WebConnect posts request parameters to url and reads the reply. On the reply "1000", Gold and
 * RaidOneMore are consumed first and the rest go straight to OnVerificationComplete.
 * OnVerificationComplete grants the item through ProductProvide, updates any open popups and pays
 * out bonus gold; because inappItem is a single static, one pending purchase is tracked at a time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using JsonFx.Json;
using DG.Tweening;

public class ShopManager : MonoBehaviour {

    public const string Identier = "com.quaretor.comboknights";

    const string publicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";

    /// <summary>
    /// Singleton reference; set by the first Awake and read by Instance and by
    /// OnVerificationComplete to start coroutines.
    /// </summary>
    private static ShopManager instance;

    /// <summary>
    /// Read from the environment when the component is created; if the variable is unset, the
    /// built-in fallback is used.
    /// </summary>
    string url = Environment.GetEnvironmentVariable("RECEIPT_SERVER_URL") ?? "http://127.0.0.1:10500/receiptverification.php";

    /// <summary>
    /// Returns the existing singleton, else searches the scene, else creates a new GameObject;
    /// AddComponent runs Awake at once, which fills InAppList and sets instance.
    /// </summary>
    public static ShopManager Instance {
        get {
            if (null == instance) {
                instance = FindObjectOfType(typeof(ShopManager)) as ShopManager;
            }

            if (null == instance) {
                instance = new GameObject().AddComponent<ShopManager>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Encrypted extra gold paid out after the next verified purchase; OnVerificationComplete
    /// resets it to an encrypted "0" once paid.
    /// </summary>
    static public string bonus = Lock.Encrypt("0");

    /// <summary>
    /// Encrypted SKU of the purchase awaiting server verification, overwritten by each new purchase
    /// before its receipt is sent.
    /// </summary>
    static string inappItem = Lock.Encrypt("asdf");

    public static Dictionary<string, string> InAppList = new Dictionary<string, string>();

    /// <summary>
    /// Later copies destroy themselves so only the first survives scene loads. The static
    /// dictionary is cleared first because Add throws on a key that is already present.
    /// </summary>
    void Awake() {
        if (instance) {
            Destroy(gameObject);
        }
        else {
            InAppList.Clear();
            InAppList.Add("Exp", "combo_event_01");
            InAppList.Add("Continue", "combo_event_00");
            InAppList.Add("BloodSteal", "combo_event_03");
            InAppList.Add("Equip", "combo_event_02");
            InAppList.Add("CharacterPack1", "combo_character_package_01");
            InAppList.Add("Gold", "combo_gold_01");
            InAppList.Add("RaidOneMore","combo_challenge_01");
            // Prefix only; full IDs append a two-digit number, so 3 becomes "combo_character_03".
            InAppList.Add("Character", "combo_character_");
            InAppList.Add("Auto", "combo_auto_01");
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Encrypted amount of gold added per Gold purchase in ProductProvide.
    /// </summary>
    static public string GoldPrice = Lock.Encrypt("5000");

    /// <summary>
    /// Indexed like UserData.charInfo, so a character SKU's number picks both the tracking name and
    /// the owned flag.
    /// </summary>
    static string[] charName = { "Mav", "Zenobia", "Roka", "Lyon", "Riff", "Raruha", "Modiark", "Julian", "Balter", "Oland", "Scar", "Drake", "Gilbert", "Menath", "Lucia" };

    void Start() {
        #region 인앱 상품 리스트 설정
        // Registers character SKUs 01 through 14; the loop stops before 15 and starts at 1, so
        // index 0 gets no SKU.
        for (int i = 1; i < 15; i++) {
            AddProduct(InAppList["Character"] + i.ToString("D2"));
        }
        AddProduct(InAppList["Auto"]);
        AddProduct(InAppList["Exp"]);
        AddProduct(InAppList["Continue"]);
        AddProduct(InAppList["Equip"]);
        AddProduct(InAppList["BloodSteal"]);
        AddProduct(InAppList["CharacterPack1"]);
        AddProduct(InAppList["Gold"]);
        AddProduct(InAppList["RaidOneMore"]);

        // Handlers are attached before loadStore so that the events it raises reach them.
        AndroidInAppPurchaseManager.ActionProductPurchased += OnProductPurchased;
        AndroidInAppPurchaseManager.ActionProductConsumed += OnProductConsumed;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
        AndroidInAppPurchaseManager.instance.loadStore(publicKey);
        #endregion
    }

    void AddProduct(string product) {
        AndroidInAppPurchaseManager.instance.addProduct(product);
    }

    //Purchase product
    public void Purchase(string product, string number = "") {
        AndroidInAppPurchaseManager.instance.purchase(InAppList[product] + number);
    }

    /// <summary>
    /// The resulting product list reaches OnRetriveProductsFinised only after OnBillingConnected
    /// has subscribed it.
    /// </summary>
    public void Restore() {
        AndroidInAppPurchaseManager.instance.retrieveProducDetails();
    }

    #region 안드로이드

    /// <summary>
    /// The retrieval handler is attached only when billing setup succeeds; on failure nothing is
    /// subscribed.
    /// </summary>
    static void OnBillingConnected(BillingResult result) {
        if (result.isSuccess) {
            #region 스토어 상품 정보 다운로드
            AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetriveProductsFinised;
            #endregion
        } else {
            
        }
    }

    /// <summary>
    /// Grants each purchase the inventory reports, with no server check, then closes the loading
    /// popup and reports success.
    /// </summary>
    static void OnRetriveProductsFinised(BillingResult result) {
        if (result.isSuccess) {
            for (int i = 0; i < AndroidInAppPurchaseManager.instance.inventory.purchases.Count; i++) {
                string purchase_product_id = AndroidInAppPurchaseManager.instance.inventory.purchases[i].SKU;
                ProductProvide(purchase_product_id);
            }
            Destroy(MainManager.loadingPopup);
            AndroidMessage.Create(Localization.Get("restore"), Localization.Get("restoresuccess"));
        } else {
            
        }
    }

    /// <summary>
    /// On failure the buttons are re-enabled and the loading popup closed; only an "Item Already
    /// Owned" message shows text to the user.
    /// </summary>
    static void OnProductPurchased(BillingResult result) {
        if (result.isSuccess) {
            OnProcessingPurchasedProduct(result.purchase);
        } else {
            MainManager.ButtonSwitch = true;
            Destroy(MainManager.loadingPopup);
            if (result.message.Contains("Item Already Owned")) {
                AndroidMessage.Create(Localization.Get("productpurchasefailed"), Localization.Get("productpurchasefailedbody1"));
            } else {
            }
        }
    }

    static void OnProcessingPurchasedProduct(GooglePurchaseTemplate purchase) {
        string product = purchase.SKU;

        // Must be stored before the receipt is sent, because the reply handler reads inappItem to
        // choose between consuming and granting.
        inappItem = Lock.Encrypt(product);

        new ReceiptVerification().Connect(new ReceiptVerification.Receipt("1","",false,purchase.originalJson,purchase.signature,publicKey));
    }

    /// <summary>
    /// The consume result is not inspected; any consumed event grants the pending item.
    /// </summary>
    static void OnProductConsumed(BillingResult result) {
        OnVerificationComplete();
    }

    #endregion

    #region iOS

    static void OnStoreKitInitComplete(ISN_Result result) {
        IOSInAppPurchaseManager.instance.OnStoreKitInitComplete -= OnStoreKitInitComplete;
    }

    static void OnRestoreComplete(ISN_Result result) {
        if (result.IsSucceeded) {
            IOSNativePopUpManager.showMessage(Localization.Get("restore"), Localization.Get("restoresuccess"));
        } else {
        }
        Destroy(MainManager.loadingPopup);
    }

    /// <summary>
    /// Purchased items are verified with the store receipt, restored items are granted directly,
    /// and deferred or failed ones only release the UI.
    /// </summary>
    static void OnTransactionComplete(IOSStoreKitResponse responce) {
        switch (responce.state) {
            case InAppPurchaseState.Purchased:
                inappItem = Lock.Encrypt(responce.productIdentifier);
                new ReceiptVerification().Connect(new ReceiptVerification.Receipt("2",responce.receipt,false,string.Empty,string.Empty,string.Empty));
                break;
            case InAppPurchaseState.Restored:
                ProductProvide(responce.productIdentifier);
                break;
            case InAppPurchaseState.Deferred:
                Destroy(MainManager.loadingPopup);
                MainManager.ButtonSwitch = true;
                break;
            case InAppPurchaseState.Failed:
                Destroy(MainManager.loadingPopup);
                MainManager.ButtonSwitch = true;
                break;
        }
    }

    static void OnVerificationComplete(IOSStoreKitVerificationResponse responce) {
    }

    #endregion

    /// <summary>
    /// Grants the pending item after it is reported to analytics. Follow-ups are chosen by SKU
    /// substring: "char" covers single characters and the pack, "gold" the gold product, and
    /// RaidOneMore needs an exact match. ProductProvide runs first, so the refreshed character
    /// popup sees the new ownership.
    /// </summary>
    static void OnVerificationComplete() {
        string item = Lock.Decrypt(inappItem);
        IgaworksManager.AdbrixCohort(IgaworksUnityPluginAOS.CohortVariable.FIRST_TIME, "InAppUser");
        IgaworksManager.AdbrixBuy(item);
        IgaworksManager.AdbrixFirst(item);
        #region 인앱 상품 지급
        ProductProvide(item);
        if (item.Contains("char")) {
            AchievementManager.SubmitCharacter();
            if (CharacterPopup.popup) {
                CharacterPopup.popup.GetComponent<CharacterPopup>().CharacterInfoSetting();
            }
        } else if (item.Contains("gold")) {
            MainManager.Refresh();
            JapanManager.Instance.Tracking("5000Coin", "1");
        } else if (InAppList["RaidOneMore"] == item) {
            RaidOneMoreBuySuccess();
        }
        #endregion

        #region 인앱팝업창
        if (InAppAutoPopup.popup) {
            InAppAutoPopup.popup.GetComponent<InAppAutoPopup>().Success();
        }
        #endregion

        #region 게임 결과 처리
        // Game-over UI is updated only while that popup exists.
        if (GameManager.gameResultSystem && GameManager.gameResultSystem.gameoverpopup) {
            if (item.Contains("char")) {
                CharBuyPopupHide();
            }
            InAppResultPopupShow();
        }
        #endregion

        #region 추가 골드
        if (UserData.EncToDecInt(bonus) > 0) {
            UserData.EncPlus(ref UserData.userGold, UserData.EncToDecInt(bonus));
            // A static method cannot start a coroutine itself, so the singleton runs the counter
            // animation.
            instance.StartCoroutine(Increase(UserData.EncToDecInt(bonus)));
            UserData.UserGold = UserData.UserGold;
            bonus = Lock.Encrypt("0");
        }
        #endregion
    }

    /// <summary>
    /// Sets the ownership or bonus flag for a SKU, then refreshes and saves. The pack test must
    /// precede the prefix test, because "combo_character_package_01" also contains
    /// "combo_character_", and parsing "package_01" as an int would throw.
    /// </summary>
    static void ProductProvide(string product) {
        if (product.Equals(InAppList["CharacterPack1"])) {
            // j is exclusive, so the pack grants indexes 10 to 13, four characters.
            for (int i = 10, j = 14; i < j; i++) {
                UserData.charInfo[i].own = Common.True;
            }
            JapanManager.Instance.Tracking(charName[10], "1");
            JapanManager.Instance.Tracking(charName[11], "1");
            JapanManager.Instance.Tracking(charName[12], "1");
            JapanManager.Instance.Tracking(charName[13], "1");
        } else if (product.Contains(InAppList["Character"])) {
            // Stripping the prefix leaves the number: "combo_character_07" gives 7.
            int index = int.Parse(product.Replace(InAppList["Character"], string.Empty));
            JapanManager.Instance.Tracking(charName[index], "1");
            UserData.charInfo[index].own = Common.True;
        } else if (product.Equals(InAppList["Continue"])) {
            UserData.inapplist.ContinueBonus = true;
        } else if (product.Equals(InAppList["Exp"])) {
            UserData.inapplist.ExpBonus = true;
        } else if (product.Equals(InAppList["Equip"])) {
            UserData.inapplist.EquipBonus = true;
        } else if (product.Equals(InAppList["BloodSteal"])) {
            UserData.inapplist.BloodStealBonus = true;
        } else if (product.Equals(InAppList["Gold"])) {
            UserData.UserGold += UserData.EncToDecInt(GoldPrice);
            if (GoldPopup.popup) {
                Destroy(GoldPopup.popup);
            }
        } else if(product.Equals(InAppList["Auto"])) {
            UserData.InAppAuto = true;
        }
        // Runs for every product, including unmatched ones, so both save calls always write.
        MainManager.Refresh();
        UserData.ClassDataSave<UserData.CharacterInfo[]>(UserData.charInfo, "charInfo");
        UserData.ClassDataSave<UserData.InAppList>(UserData.inapplist, "inapplist");
    }

    /// <summary>
    /// Counts the displayed gold up, one step per frame: 100s while at least 100 remains, then 10s,
    /// then 1s. For 250 that is 100, 100, then five 10s, seven frames in all. For 0 the loop ends
    /// at once.
    /// </summary>
    public static IEnumerator Increase(int gold) {
        int remaining = gold;
        int step = 0;
        SoundManager.PlaySFXLoop(GameManager.LoopSound, "GoldIncrease", true);
        while (true) {
            if (remaining > 0) {
                if (remaining >= 100) {
                    step = 100;
                } else if (remaining >= 10) {
                    step = 10;
                } else if (remaining > 0) {
                    step = 1;
                }
                remaining -= step;
                // Commas are removed before parsing, and the text is re-formatted with group
                // separators.
                GameManager.instance.t_Gold.text = (int.Parse(GameManager.instance.t_Gold.text.Replace(",", string.Empty), System.Globalization.NumberStyles.AllowThousands) + step).ToString("N0");
            } else {
                SoundManager.StopSFXObject(GameManager.LoopSound);
                break;
            }
            yield return null;
        }
        SoundManager.StopSFXObject(GameManager.LoopSound);
    }

    /// <summary>
    /// The as cast turns a connectInfo that is not a Base into null.
    /// </summary>
    public void WebConnectProxy<T>(T connectInfo, Dictionary<string, object> param, int delay = 10, bool retry = false) {
        StartCoroutine(WebConnect(connectInfo as Base, param, delay, retry));
    }

    /// <summary>
    /// Sends param as JSON in the form field "params" and polls each frame until the request
    /// finishes, fails, or delay seconds pass. Only a body of exactly "1000" counts as success.
    /// </summary>
    public IEnumerator WebConnect(Base connectInfo, Dictionary<string, object> param, int delay, bool retry) {
        yield return null;
        WWWForm form = new WWWForm();
        form.AddField("params", JsonWriter.Serialize(param));

        WWW w = new WWW(url, form);

        float time = delay;

        while (true) {
            time -= Time.deltaTime;
            if (time > 0) {
                if (w.isDone && w.error == null) {
                    MainManager.ButtonSwitch = true;
                    Destroy(MainManager.loadingPopup);
                    string message = string.Empty;
                    string message1 = string.Empty;
                    if (w.text == "1000") {
                        message = "purchasesuccess";
                        message1 = "successinfo";
                        // Gold and RaidOneMore are consumed first, and their grant arrives later
                        // through OnProductConsumed; other products are granted at once.
                        if (Lock.Decrypt(inappItem) == InAppList["Gold"] || Lock.Decrypt(inappItem) == InAppList["RaidOneMore"]) {
                            AndroidInAppPurchaseManager.instance.consume(Lock.Decrypt(inappItem));
                        }else {
                            OnVerificationComplete();
                        }
                    }else {
                        message = "purchasefail";
                        message1 = "failinfo";
                    }
                    AndroidMessage.Create(Localization.Get(message), Localization.Get(message1));
                    break;
                } else if (w.error != null) {
                    break;
                }
            } else {
                break;
            }
            yield return null;
        }
        w.Dispose();
    }

    /// <summary>
    /// Expects the game-over popup to exist, which OnVerificationComplete checks before calling.
    /// </summary>
    public static void CharBuyPopupHide() {

        GameOverPopup gameOverPopup = GameManager.gameResultSystem.gameoverpopup.GetComponent<GameOverPopup>();
        gameOverPopup.inappcharacter.GetComponent<InAppCharacterPanel>().Success();
    }

    /// <summary>
    /// Reloads the selected character and recomputes the enabled count plus one. It then adds a
    /// ticket only for raid 1 or 2; any other selection gets none.
    /// </summary>
    public static void RaidOneMoreBuySuccess() {
        GameOverPopup gameOverPopup = GameManager.gameResultSystem.gameoverpopup.GetComponent<GameOverPopup>();
        gameOverPopup.inappraid.SetActive(false);
        UserData.DataLoad<string>(ref UserData.selectCharacter, "selectCharacter");
        RaidData.EnableCount = RaidData.EnableCharInit();
        gameOverPopup.raidSelectChar = UserData.SelectCharacter;
        RaidData.EnableCount++;
        if (RaidMapControl.SelectRaid == 1) {
            UserData.RaidTicket++;
        } else if (RaidMapControl.SelectRaid == 2) {
            UserData.RaidTicket1++;
        }
        gameOverPopup.raid.SetActive(true);
    }

    public static void InAppResultPopupShow() {
        GameOverPopup gameOverPopup = GameManager.gameResultSystem.gameoverpopup.GetComponent<GameOverPopup>();
        gameOverPopup.inapp.SetActive(false);
        // Compares with the key name "RaidOneMore", not the SKU, since GameOverPopup.InAppItem
        // holds an InAppList key.
        if (Lock.Decrypt(GameOverPopup.InAppItem) != "RaidOneMore") {
            gameOverPopup.result.SetActive(true);
        }else {
            GameObject popup = Common.PopupCreate("Popup_Message");
            popup.GetComponent<MessagePopup>().Init("raidonemoresuccess", true);
        }
    }
}
