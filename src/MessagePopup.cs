using UnityEngine;

/// <summary>
/// A short localized message (Popup_Message). With autoClose it goes away by itself after
/// closeDelay seconds; a tap on it (OnOk) closes it at once.
/// </summary>
public class MessagePopup : MonoBehaviour {

	public UILabel t_message;
	public float closeDelay = 1.5f;

	public void Init(string key, bool autoClose) {
		t_message.text = Localization.Get(key);
		if (autoClose)
			Invoke("OnOk", closeDelay);
	}

	public void OnOk() {
		CancelInvoke("OnOk");
		Destroy(gameObject);
	}
}
