/*
 * Shows a popup after an artifact is gained or an adventure begins, filling its labels from
 * UserData.ArtifactCount and the localization keys. Init must run before OnOk, because OnOk
 * branches on the type stored by Init.
 */
using UnityEngine;

public class CongratulationPopup : MonoBehaviour {

	public enum Type { Artifact, Adventure }
	public GameObject bt_ok;
	public UISprite sp_head;
	// artifact
	public GameObject artifact;
	public UILabel t_artifact_head, t_artifact_name, t_artifact_info, t_artifact_advice;
	public UISprite sp_artifact;
	
	Type type;
	
	public void Init(Type type) {
		this.type = type;
		int ac = UserData.ArtifactCount;
		if(type == Type.Artifact) {
			sp_head.spriteName = "Font_Congratulation";
			// Artifact mode shows the artifact just gained: with a count of 2 the sprite is
			// "Ati02" but the text keys end in 1.
			sp_artifact.spriteName = "Ati0"+ac;
			t_artifact_head.text = Localization.Get("newartifact");
			t_artifact_name.text = Localization.Get("artifactname"+(ac-1));
			t_artifact_info.text = Localization.Get("artifactinfo"+(ac-1));
			t_artifact_advice.text = Localization.Get("remainartifactinfo");
			// With a count of 2, "##" becomes 3.
			t_artifact_advice.text = t_artifact_advice.text.Replace("##", (5-ac).ToString());
		}
		else if(type == Type.Adventure) {
			sp_head.spriteName = "Font_Adventure";
			// Adventure mode looks one ahead: with a count of 2 it uses "Ati03" and the keys
			// ending in 2.
			sp_artifact.spriteName = "Ati0"+(ac+1);
			t_artifact_head.text = Localization.Get("nextartifact");
			t_artifact_name.text = Localization.Get("artifactname"+(ac));
			t_artifact_info.text = Localization.Get("artifactinfo"+(ac));
			t_artifact_advice.text = Localization.Get("newadventure");
		}
	}
	
	public void OnOk() {
		if(type == Type.Artifact) {
			// Sets the shared situation before the help popup is created and initialised.
			MainManager.situ = HelpPopup.Situation.Lose1;
			GameObject popup = Common.PopupCreate("Popup_Help");
			popup.GetComponent<HelpPopup>().Init();
		}
		else if(type == Type.Adventure) {
		}
		Destroy(gameObject);
	}
}	// Class End
