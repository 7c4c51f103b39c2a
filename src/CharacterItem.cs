using UnityEngine;

/// <summary>
/// One cell of the hero carousel in CharacterPopup. UIWrapContent recycles the cells, so
/// CharacterScrollControl calls Reset with the hero each cell shows now.
/// </summary>
public class CharacterItem : MonoBehaviour {

	public int index;

	public UILabel t_name;
	public UILabel t_level;
	public UILabel t_overcome;
	public UISprite sp_char;
	public GameObject sp_lock;

	public void Reset(int index) {
		this.index = index;

		// Hero 15 uses keys with a "J" suffix.
		t_name.text = Localization.Get("charname" + index + (index == 15 ? "J" : string.Empty));
		sp_char.spriteName = "Char" + index;

		bool own = UserData.EnctoDecBool(UserData.charInfo[index].own);
		// Heroes not yet owned are shown darkened behind a lock, without a level.
		sp_char.color = own ? Color.white : new Color(0.4f, 0.4f, 0.4f);
		sp_lock.SetActive(!own);
		t_level.gameObject.SetActive(own);
		if (own)
			t_level.text = "LV." + UserData.UserLevelExpDemandExp(index)[0];

		t_overcome.text = "+" + UserData.charInfo[index].overcome.TotalOverComeCount().ToString("N0");
	}
}
