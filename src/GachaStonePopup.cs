using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows and grants the power stones of a draw (Popup_GachaStone). Each stone in type raises the
/// equipment stat for good, like the stones and treasures dropped in a game.
/// </summary>
public class GachaStonePopup : MonoBehaviour {

	public enum Path {
		Gacha,
	}

	public enum Type {
		MINATK,
		HP,
	}

	// Stones to grant, filled before the popup opens.
	public static List<Type> type = new List<Type>();
	// Where the stones come from.
	public static Path Upgrade = Path.Gacha;

	public UILabel t_head;
	public UILabel t_info;
	public int minAtkAmount = 3;
	public int hpAmount = 30;

	void Start() {
		string info = string.Empty;
		for (int i = 0; i < type.Count; i++) {
			if (type[i] == Type.MINATK) {
				UserData.EncPlus(ref UserData.equipItem.minAtk, minAtkAmount);
				info += Localization.Get("powerstonename0") + " +" + minAtkAmount + "\n";
			} else if (type[i] == Type.HP) {
				UserData.EncPlus(ref UserData.equipItem.hp, hpAmount);
				info += Localization.Get("powerstonename1") + " +" + hpAmount + "\n";
			}
		}
		UserData.ClassDataSave<UserData.Stat>(UserData.equipItem, "equipItem");
		// Granted once: a second popup does not give the same stones again.
		type.Clear();

		t_head.text = Localization.Get("gachastoneheader");
		t_info.text = info.TrimEnd('\n');
	}

	public void OnOk() {
		Destroy(gameObject);
	}
}
