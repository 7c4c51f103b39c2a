using UnityEngine;

/// <summary>
/// Picks the hero browsed in CharacterPopup as the one to play, through the popup's own Select
/// button (which swaps the main screen's hero and closes the popup).
/// </summary>
public class SelectCharacterScrolling : MonoBehaviour {

	public void SelectCharacter() {
		CharacterPopup characterPopup = CharacterPopup.popup.GetComponent<CharacterPopup>();
		int index = UserData.EncToDecInt(characterPopup.select);
		// Only an owned hero can be played; the refresh gives a hero drawn just now its Select button.
		if (!UserData.EnctoDecBool(UserData.charInfo[index].own))
			return;
		characterPopup.CharacterInfoSetting();
		characterPopup.Character();
	}
}
