/*
 * On each enable, shows the decrypted in-app item's localized name plus the localized get word.
 */
using UnityEngine;

public class InAppResultPanel : MonoBehaviour {

	public UILabel t_text;
	// Use this for initialization
	void OnEnable () {
		
		t_text.text = Localization.Get("inapp"+Lock.Decrypt(GameOverPopup.InAppItem));
		t_text.text += " " + Localization.Get("get");
	}
}
