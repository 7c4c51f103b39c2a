/*
 * Shows the raid game-over text with the raid count over owned characters in place of ##.
 */
using UnityEngine;

public class GameoverRaidPanel : MonoBehaviour {

	public UILabel t_info1;
	// Use this for initialization
	void Start () {
		
		t_info1.text = Localization.Get("raidgameover1");
		t_info1.text = t_info1.text.Replace("##", RaidData.EnableCount + "/" + UserData.GetOwnCharacter());
		
	}
}
