/*
 * Shows each of three bonus sprites only if its matching flag in UserData.inapplist is set, read
 * once at Start.
 */
using UnityEngine;

public class InAppPanelControl : MonoBehaviour {
    public UISprite sp_equip;
    public UISprite sp_exp;
    public UISprite sp_blood;

	// Use this for initialization
	void Start () {
        sp_equip.enabled = UserData.inapplist.EquipBonus;
        sp_exp.enabled = UserData.inapplist.ExpBonus;
        sp_blood.enabled = UserData.inapplist.BloodStealBonus;
	}
}
