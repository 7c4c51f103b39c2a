/*
 * Shows the raid-clear result and pays its gold reward; whoever creates the popup must call Init,
 * and the OK button appears only after 1.5 seconds.
 */
using UnityEngine;

public class RaidSuccessPopup : MonoBehaviour {

	public UILabel t_head;
	public UILabel t_info;
	public UILabel t_info2;

	public GameObject bt_ok;

	private void Start()
	{
		bt_ok.SetActive(false);
		Invoke("Button", 1.5f);
	}

	private void Button()
	{
		bt_ok.SetActive(true);
	}

	public void Init()
	{
		t_head.text = Localization.Get("endRaidClearheader");
		// The key uses the enum name, so Raid1Clear reads endRaid1Clearinfo1.
		t_info.text = Localization.Get("end" + MainManager.situ + "info1");

		t_info2.text = Localization.Get("endRaidClearinfo2");
		int gold = 0;
		// Any other situation pays 0 gold and shows 0.
		if (MainManager.situ == HelpPopup.Situation.Raid1Clear) gold = 500;
		else if (MainManager.situ == HelpPopup.Situation.Raid2Clear) gold = 1500;
		t_info2.text = t_info2.text.Replace("##", gold.ToString());
		UserData.UserGold += gold;
		MainManager.Refresh();
	}

	public void OnYes()
	{
		MainManager.situ = HelpPopup.Situation.None;
		Destroy(this.gameObject);
	}
}
