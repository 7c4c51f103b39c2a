using UnityEngine;

/// <summary>
/// Offers the auto battle purchase (Popup_InAppAuto). ShopManager delivers the product after the
/// receipt is verified and then calls Success on the open popup.
/// </summary>
public class InAppAutoPopup : MonoBehaviour {

	public static GameObject popup;

	void Awake() {
		popup = gameObject;
	}

	void Start() {
		MainManager.ButtonSwitch = true;
	}

	void OnDestroy() {
		if (popup == gameObject)
			popup = null;
	}

	public void OnBuy() {
		if (MainManager.ButtonSwitch) {
			// Blocks repeated taps while the purchase runs; ShopManager's callbacks release it.
			MainManager.ButtonSwitch = false;
			MainManager.loadingPopup = Common.PopupCreate("Popup_Loading");
			ShopManager.Instance.Purchase("Auto");
		}
	}

	public void Success() {
		// Auto battle starts right away once the purchase has been delivered.
		if (UserData.InAppAuto) {
			UserData.Auto = true;
			if (GameManager.instance)
				GameManager.instance.tg_auto.value = true;
		}
		Destroy(gameObject);
	}

	public void OnClose() {
		Destroy(gameObject);
	}
}
