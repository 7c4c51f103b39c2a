using UnityEngine;

/// <summary>
/// Start of the Intro scene: loads the hero table and the saved progress, sets the music and the
/// language, then goes to Main. OptionPopup sends the player here after a language change, from
/// its pause: the program restarts unpaused.
/// </summary>
public class Intro : MonoBehaviour {

	void Start() {
		Time.timeScale = 1;
		UserData.characterAttribute = CSVLoader.LoadCSVtoList(Resources.Load<TextAsset>("CharacterInfo").text);
		UserData.Load();
		UserData.LanguageLoad();
		Localization.language = UserData.Language.ToString();
		UserData.MusicLoad();
		Application.LoadLevel("Main");
	}
}
