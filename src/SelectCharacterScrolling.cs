using UnityEngine;

/// <summary>
/// Picks the hero drawn in another hero's turn as the one to play, through CharacterPopup's own
/// Select button (which swaps the main screen's hero and closes the popup).
/// </summary>
public class SelectCharacterScrolling : MonoBehaviour {

	public void SelectCharacter() {
		CharacterPopup characterPopup = CharacterPopup.popup.GetComponent<CharacterPopup>();
		// The hero just drawn is picked, and the carousel centres on it.
		characterPopup.select = GachaControl.select;
		int drawn = UserData.EncToDecInt(GachaControl.select);
		foreach (CharacterItem item in characterPopup.grid.GetComponentsInChildren<CharacterItem>()) {
			if (item.index == drawn)
				characterPopup.grid.GetComponent<UICenterOnChild>().CenterOn(item.transform);
		}
		// The refresh gives a hero drawn just now its Select button.
		characterPopup.CharacterInfoSetting();
		characterPopup.Character();
	}
}
