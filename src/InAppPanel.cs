/*
 * Sets the purchase panel's title, first info line and buy-button price tier from the item name.
 */
using UnityEngine;

public class InAppPanel : MonoBehaviour {

	public UILabel t_inapp;
	public UILabel t_info1;
	public UILabel t_info2;
	public UILabel t_btbuy;
	
	public void Show (string item) {
		
		t_btbuy.text = Localization.Get("tier2") + " " + Localization.Get("buy");
		
		// BloodSteal is labelled tier3; every other item keeps tier2.
		if (Lock.Decrypt(GameOverPopup.InAppItem) == "BloodSteal") {
			t_btbuy.text = Localization.Get("tier3") + " " + Localization.Get("buy");
		}
		
		t_inapp.text = Localization.Get("inapp"+item);
		t_info1.text = Localization.Get("inapp"+item + "info1");
		
	}
}
