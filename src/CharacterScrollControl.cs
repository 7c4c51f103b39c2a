/*
 * Fills recycled wrap-list items with characters, rotated so the character selected at Awake comes
 * first.
 */
using UnityEngine;

public class CharacterScrollControl : MonoBehaviour {

	public CharacterPopup popup;
	int start;
	
	void Awake () {
		start = UserData.SelectCharacter;
		GetComponent<UIWrapContent>().onInitializeItem = Refresh;
	}

	void Refresh (GameObject go, int wrapIndex, int realIndex) {
		
		// With 5 characters and start 3, realIndex 4 gives (4 + 3) % 5 = 2.
		int index = (realIndex % UserData.charInfo.Length + start) % UserData.charInfo.Length;
		
		if (index == UserData.SelectCharacter) {
			popup.CheckMove(go);
		}
		if (go.transform.FindChild("Sprite") && index != UserData.SelectCharacter) {
			popup.CheckHide();
		}
		go.transform.GetComponent<CharacterItem>().Reset(index);
	}
	
}
