/*
 * Shows the localized ending text with the scroll sprite hidden, scrolls the text through its
 * tween, and loads the Main scene two seconds after Complete.
 */
using UnityEngine;

public class EndingPopup : MonoBehaviour {

	public UISprite ssp_scroll;
	public UILabel t_text;
	public UIPanel panel;
	
	void Start() {
		ssp_scroll.alpha = 0;
		t_text.text = Localization.Get("ending");
	}
	
	public void ScrollStart() {
		// The target y is the text height minus 320.
		t_text.GetComponent<TweenPosition>().to = new Vector3(0, t_text.localSize.y-320, 0);
		t_text.GetComponent<TweenPosition>().enabled = true;
	}
	
	public void Complete() {
		Invoke("GoMain", 2);
	}
	
	private void GoMain() {
		Application.LoadLevel("Main");
	}
	
}	// Class End
