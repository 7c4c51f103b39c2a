/*
 * Offers gold by in-app purchase or, when a Vungle ad is available, by a rewarded ad whose reward
 * flag is cleared when the popup is destroyed.
 */
using System;
using UnityEngine;

public class GoldPopup : MonoBehaviour
{
	public static GameObject popup;

	public GameObject inapp;

	public GameObject ad;

	private void Start()
	{
		GoldPopup.popup = base.gameObject;
		this.ad.SetActive(Vungle.isAdvertAvailable());
	}

	public void OnInAppGold()
	{
		ShopManager.Instance.Purchase("Gold", string.Empty);
	}

	public void OnAdRewardGold()
	{
		VungleADSManager.reward = true;
		VungleADSManager.PlayAds(false, base.gameObject);
	}

	public void OnClose()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void OnDestroy()
	{
		VungleADSManager.reward = false;
	}
}
