/*
 * Shows the third texture and destroys itself after two seconds; if a character popup exists then,
 * it opens a help popup.
 */
using UnityEngine;

public class EventPopup : MonoBehaviour {

	public UITexture sp_texture;
	public Texture2D[] textures;

	void Start() {
		sp_texture.mainTexture = textures[2];
		Destroy(gameObject, 2);
	}
	
	void OnDestroy() {
		if(CharacterPopup.popup) {
			MainManager.situ = HelpPopup.Situation.AnotherCharacterPlay;
			GameObject go = Common.PopupCreate("Popup_Help");
			go.GetComponent<HelpPopup>().Init();
		}
	}
}
