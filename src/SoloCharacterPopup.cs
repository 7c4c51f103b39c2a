/*
 * Presents a character just drawn from the gacha, as new or as a level-up, with its stats and
 * bonuses. The model is instantiated only when the opening tween ends, and OnOk then either
 * selects the character in CharacterPopup, opens the stat-point popup for an already owned pick,
 * or leaves. The static popup field lets StatPointPopup tell that it was opened from here.
 */
using UnityEngine;

public class SoloCharacterPopup : MonoBehaviour {

	public static GameObject popup;

	public UILabel t_name;
	public UILabel t_level;
	public UILabel t_new;

	public UILabel t_bottomnew;

	public UILabel t_dmg;
	public UILabel t_hp;
	public UILabel t_evs;
	public UILabel t_cri;
	public UILabel t_cp;
	public UILabel t_combo;

	public GameObject character;
	public GameObject bt_free;

	private void Start()
	{
		popup = this.gameObject;
		bt_free.SetActive(csCrossShock.Init);
		t_level.gameObject.SetActive(false);
		t_new.gameObject.SetActive(false);
		if (UserData.EnctoDecBool(GachaControl.already))
		{
			t_bottomnew.text = Localization.Get ("characterlevelup");
			t_level.gameObject.SetActive(true);
		}
		else
		{
			t_bottomnew.text = Localization.Get ("characternew");
			t_new.gameObject.SetActive(true);
		}
		CharacterInfoSetting(UserData.EncToDecInt(GachaControl.select));
	}

	public void OnTweenComplete()
	{
		// The prefab path ends in the decrypted selection, so selection 3 loads
		// Characters/Character3; the result replaces any character set in the inspector.
		character = Instantiate(Resources.Load<GameObject>("Characters/Character" + Lock.Decrypt(GachaControl.select))) as GameObject;
		character.transform.parent = this.transform;
		character.transform.localPosition = new Vector3(0, -340, 0);
		character.layer = 10;
	}

	public void OnFree()
	{
		csCrossShock.instance.Get_GetList();
	}


	public void OnOk()
	{
		if (MainManager.situ == HelpPopup.Situation.AnotherCharacterPlay)
		{
			CharacterPopup.popup.GetComponent<CharacterPopup>().selectCharacterScrolling.SelectCharacter();
			MainManager.situ = HelpPopup.Situation.None;
			Destroy(this.gameObject);
		}
        else
        {
            // An owned pick goes on to StatPopup and this popup stays open; a new one leaves the
            // Game scene for Main, or just closes in any other scene.
            if (UserData.EnctoDecBool(GachaControl.already))
            {
                StatPopup();
            }
            else
            {
                if (Application.loadedLevelName == "Game")
                {
                    Application.LoadLevel("Main");
                }
                else
                {
                    Destroy(this.gameObject);
                }
            }
        }
	}

	public void CharacterInfoSetting(int select)
	{
		// Selection 15 reads its name from a key with a J suffix, charname15J.
		if (select == 15) t_name.text = Localization.Get("charname" + select + "J");
		else t_name.text = Localization.Get("charname" + select);
		t_level.text = "LV." + UserData.UserLevelExpDemandExp(select)[0];
		// Each stat shows its base value, then a green (+n) in NGUI color markup that sums the
		// equipment, artifact and overcome bonuses.
		t_dmg.text = UserData.GetMinAtk(select) + " - " + UserData.GetMaxAtk(select) + " [00ff00](+" + (UserData.equipItem.MinAtk(true) + Artifact.Atk() + UserData.charInfo[select].overcome.Atk(0)) + ")[-]";
		t_hp.text = UserData.GetHp(select) + " [00ff00](+" + (UserData.equipItem.Hp(true) + Artifact.Hp() + UserData.charInfo[select].overcome.Hp(0)) + ")[-]";
		t_cri.text = UserData.GetCri(select) + "% [00ff00](+" + (UserData.equipItem.Cri(true) + Artifact.Cri() + UserData.charInfo[select].overcome.Cri(0)) + ")[-]";
		t_cp.text = UserData.GetCp(select) + "% [00ff00](+" + (UserData.equipItem.Cp(true) + Artifact.Cp() + UserData.charInfo[select].overcome.Cp(0)) + ")[-]";
		t_evs.text = UserData.GetEvs(select) + "% [00ff00](+" + (UserData.equipItem.Evs(true) + Artifact.Evs() + UserData.charInfo[select].overcome.Evs(0)) + ")[-]";
		t_combo.text = Localization.Get("characterskillname" + select);
	}

	private void StatPopup()
	{
		StatPointPopup.popup = Common.PopupCreate("Popup_Stat");
		// Relies on character having been created by OnTweenComplete; StatPointPopup destroys this
		// popup once a stat is picked.
		character.layer = 5;
	}
}
