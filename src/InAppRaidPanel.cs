using UnityEngine;

public class InAppRaidPanel : MonoBehaviour {

	public UILabel t_btbuy;
	// Use this for initialization
	void Start () {
		// The button label is the tier1 price text followed by the localized buy word.
		t_btbuy.text = Localization.Get("tier1") + " " + Localization.Get("buy");
	}
}
