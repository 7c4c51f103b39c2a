/*
 * Fills the character purchase panel's labels from localization keys built from the item name,
 * puts the decrypted shop bonus in place of ##, and enlarges the bottom and background sprites.
 */
using UnityEngine;

public class InAppCharacterPanel : MonoBehaviour {

	public UILabel t_inappcharacter;
	public UILabel t_info1;
	public UILabel t_info2;
	public UILabel t_btbuy;
	public UISprite sp_background;
	public UISprite sp_bottom;
	public GameObject info;

	public void Show (string item) {
		t_inappcharacter.text = Localization.Get("inapp"+item);
		t_info1.text = Localization.Get("inapp"+item + "info1");
		t_info2.text = Localization.Get("inapp"+item + "info2");
		t_info2.text = t_info2.text.Replace("##", Lock.Decrypt(ShopManager.bonus));
		
		sp_bottom.spriteName = "Special3";
		sp_bottom.width = 512;
		sp_bottom.height = 64;
		// This multiplies the current scale, so each further Show call grows the background by
		// another 20%.
		sp_background.transform.localScale *= 1.2f;
		
		t_btbuy.text = Localization.Get("tier5") + " " + Localization.Get("buy");
	}
	
	public void Success(){
		info.SetActive(false);
	}

	
}
