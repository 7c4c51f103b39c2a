/*
 * Sets up a chapter-clear popup that, from chapter 4 on, may offer either a Facebook share or a
 * store review. On continue, it records analytics and may hand off to an ad manager before
 * returning to the map. Start picks the offer and sets the FB flag. OnPosting and
 * OnApplicationPause read that flag to choose between the Facebook login and the review page.
 */
using UnityEngine;
using System;

public class ChapterClearPopup : MonoBehaviour {
	
	public static string review_address = string.Empty;
	string buttonSpriteName = "BT_Green_";
	const string iOS_APPID = "YOUR_IOS_APP_ID";
	bool FB;
	
	public GameObject t_adtext = null;
	public GameObject pb_review;
	
	public UIButton bt_posting;
	public UISprite sp_char;
	public UILabel t_info;
	public UILabel t_bttext;
	
	bool enableUnityADS = false;
	bool enableAdColonyADS = false;
	bool enableAdMobADS = false;
	bool enableVungleADS = false;
	
	void Start ()
	{
		if(UserData.inapplist.ContinueBonus || GameManager.SelectChapter == 1)
		{
			this.t_adtext.SetActive(false);
		}
		
		this.t_adtext.SetActive(false);
		
		// The static address is filled only while still empty, and defaults to the Android store
		// page for this package.
		if(review_address == string.Empty){
			review_address = "market://details?id=" + Common.packageName;
		}
		
		SoundManager.PlayConnection("Main");
		
		if(UserData.UserChapter < 4){
			this.pb_review.SetActive(false);
			return;
		}
		else{
			// Int Range excludes the upper bound, so offer is 0 or 1. If the chosen offer was
			// already taken, the panel stays hidden.
			int offer = UnityEngine.Random.Range(0,2);
			
			if(offer == 0 && !UserData.FaceBook){
				this.pb_review.SetActive(true);
				FB = true;
				this.sp_char.spriteName = "Character7";
				this.t_bttext.text = Localization.Get("share");
				// When the reward character is already owned, the text offers the gold reward
				// instead of the character.
				if(UserData.EnctoDecBool(UserData.charInfo[UserData.EncToDecInt(FaceBookManager.RewardChar)].own)){
					string info = Localization.Get("postingtext1");
					info = info.Replace("##",Lock.Decrypt(FaceBookManager.RewardGold) + "G");
					this.t_info.text = info;
				}
				else{
					string info = Localization.Get("postingtext0");
					info = info.Replace("##",Localization.Get("charname" + UserData.EncToDecInt(FaceBookManager.RewardChar)));
					this.t_info.text = info;
				}
			}
			else if(offer == 1 && !UserData.Review){
				this.pb_review.SetActive(true);
				FB = false;
				this.sp_char.spriteName = "Character2";
				this.t_info.text = Localization.Get("reviewinfo");
				this.t_bttext.text = Localization.Get("goreview");
				
				bt_posting.normalSprite = buttonSpriteName + "off";
			}
			else{
				pb_review.SetActive(false);
			}
		}
		// The early return for chapters below 4 skips this resize.
		this.sp_char.MakePixelPerfect();
	}
	
	public void OnChapter(){
		
		int chapter = GameManager.SelectChapter;
		
		// Analytics fire only when clearing the player's furthest chapter. D4 pads the number, so
		// chapter 3 gives ChapterClear0003.
		if(chapter == UserData.UserChapter){
			if(chapter < 11){
				IgaworksManager.AdbrixFirst("ChapterClear"+chapter.ToString("D4"));
			}
			else{
				IgaworksManager.AdbrixRetention("ChapterClear"+chapter.ToString("D4"));
			}
		}
				
		if(UserData.UserChapter > 2){
			
			AdColonyManager.situation = "ChapterClear";
			
			// Each ad branch returns early, so the map is not shown and the popup is not destroyed
			// here.
			if(!UserData.inapplist.ContinueBonus){
				if(enableVungleADS){
					VungleADSManager.PlayAds(gameObject);
					return;
				}
				else if(enableUnityADS)
				{
					UnityAdsManager.Show(gameObject);
					return;
				}
				else if(enableAdMobADS)
				{
					GoogleAdMobManager.Instance.Show(gameObject);
					return;
				}
				else if(enableAdColonyADS){
					GameObject.Find("AdColonyManager").GetComponent<AdColonyManager>().PlayAVideo( gameObject );
					return;
				}
			}
		}
		
		MainManager.MapShow(false,false);
		Destroy(this.gameObject);
	}
	
	public void OnPosting(){
		if(FB){
			GameObject.Find("FaceBookManager").SendMessage("FBLogin");
		}
		else{
			// Review is marked done before the store opens, so later popups skip the review offer.
			UserData.Review = true;
			Application.OpenURL(review_address);
		}
	}
	
	void OnApplicationPause(bool pauseStatus)
	{
		// On resume after leaving for the review page, the review panel is hidden.
		if(!pauseStatus){
			if(!FB){
				pb_review.SetActive(false);
			}
		}
	}
}
