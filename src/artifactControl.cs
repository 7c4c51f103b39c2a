/*
 * Shows the artifact row only when the user owns artifacts, unlocking the first ArtifactCount
 * slots, and opens a popup for the clicked slot.
 */
using UnityEngine;

public class ArtifactControl : MonoBehaviour {
	
	public UISprite[] sp_artifact;
	
	public int select;
	
	// Use this for initialization
	void Start () {
		if (UserData.ArtifactCount > 0) {
			MainManager.instance.bt_fight.SetActive(false);
			this.gameObject.SetActive(true);
			Display(); 
		} else {
			this.gameObject.SetActive(false);
		}
	}
	
	void Display () {
		
		for (int i = 0; i < UserData.ArtifactCount; i++) {
			sp_artifact[i].GetComponent<UIButton>().enabled = true;
			Common.Find(sp_artifact[i].gameObject, "SP_Artifact").GetComponent<UISprite>().color = Color.white;
			Common.Find(sp_artifact[i].gameObject, "SP_Lock").SetActive(false);
		}
	}
	
	public void OnClick (UISprite control) {
		
		// If control matches no slot, select keeps its previous value and the popup opens for that
		// slot.
		for (int i = 0; i < sp_artifact.Length; i++) {
			if (sp_artifact[i] == control) {
				select = i;
			}
		}
		
		GameObject go = Common.PopupCreate("Popup_Artifact");
		go.GetComponent<ArtifactPopup>().Init(select);
	}
}
