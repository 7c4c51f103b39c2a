/*
 * Fills the raid entry popup from the selected raid and the saved progress: the raid name, a
 * dragon-piece bar whose goal depends on charInfo[16] ownership and LegendSword, and the ticket
 * count. OnStart spends one ticket of the selected raid and loads the Game scene, or shows a
 * ticket-needed message when none is left.
 */
using UnityEngine;

public class RaidPopup : MonoBehaviour {

	public UILabel t_start;
	public UILabel t_info;
	public UILabel t_head;
	public UILabel t_piece;
	public UISprite fs_piece;
	public UISprite sp_sprite;
	public GameObject character;

	private void Start()
	{
		t_head.text = Localization.Get("raidlongname" + RaidMapControl.SelectRaid);

		float goal;
		// Without charInfo[16] owned the goal is 30 pieces; once owned it is 180, and the sprite
		// replaces the character model.
		if (!UserData.EnctoDecBool(UserData.charInfo[16].own))
		{
			t_info.text = Localization.Get("raininfo1");
			goal = 30f;
		}
		else
		{
			goal = 180f;
			if (!UserData.LegendSword)
			{
				t_info.text = Localization.Get("raininfo2");
				sp_sprite.spriteName = "legenddragonsword";
			}
			else
			{
				t_info.text = Localization.Get("raininfo3");
				sp_sprite.spriteName = "Sack";
			}
			Destroy(character);
			sp_sprite.enabled = true;
		}
        t_piece.text = Localization.Get("dragonpiece") + "\n" + UserData.RaidDragonPiece + " / " + goal;
		// goal is a float, so this is a fraction, not integer division; 15 pieces of 30 fill 0.5.
		fs_piece.fillAmount = UserData.RaidDragonPiece / goal;

		// Raid 1 and raid 2 keep separate counters, RaidTicket and RaidTicket1; any other raid
		// number leaves t_start untouched.
		if (RaidMapControl.SelectRaid == 1) {
			t_start.text = Localization.Get ("gamestart") + " (" + UserData.RaidTicket + "/3)";
		} else if (RaidMapControl.SelectRaid == 2) {
			t_start.text = Localization.Get ("gamestart") + " (" + UserData.RaidTicket1 + "/3)";
		}
	}

	public void OnStart()
	{
		if (RaidMapControl.SelectRaid == 1)
		{
			if (UserData.RaidTicket > 0) {
				// Both flags are set and the ticket is spent before LoadLevel leaves this scene.
				RaidData.RaidBattle = true;
				MainManager.ButtonSwitch = true;
				UserData.RaidTicket--;
				Application.LoadLevel ("Game");
			} else {
				GameObject obj = Common.PopupCreate("Popup_Message");
				obj.GetComponent<MessagePopup>().Init("ticketneed", true);
			}
		}
		else if (RaidMapControl.SelectRaid == 2)
		{
			if (UserData.RaidTicket1 > 0) {
				RaidData.RaidBattle = true;
				MainManager.ButtonSwitch = true;
				UserData.RaidTicket1--;
				Application.LoadLevel ("Game");
			} else {
				GameObject obj = Common.PopupCreate("Popup_Message");
				obj.GetComponent<MessagePopup>().Init("ticketneed", true);
			}
		}
	}

	public void OnClose()
	{
		Destroy(this.gameObject);
	}
}
