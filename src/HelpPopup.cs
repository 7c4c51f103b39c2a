using UnityEngine;

/// <summary>
/// Explains what just happened (Popup_Help). The texts are the localization keys "end" + situation
/// + "header" and "end" + situation + "info1", e.g. "endLose1header" (RaidSuccessPopup builds its
/// info the same way).
/// </summary>
public class HelpPopup : MonoBehaviour {

	public enum Situation {
		None,
		Lose,
		Lose1,
		AnotherCharacterPlay,
		Raid1Clear,
		Raid2Clear,
		AbyssClear,
		JinBossClear,
	}

	public UILabel t_head;
	public UILabel t_info;

	public void Init() {
		t_head.text = Localization.Get("end" + MainManager.situ + "header");
		t_info.text = Localization.Get("end" + MainManager.situ + "info1");
	}

	public void OnOk() {
		Situation shown = MainManager.situ;
		// AnotherCharacterPlay stays while the hero popup is open (SoloCharacterPopup.OnOk reads it;
		// CharacterPopup.Close ends it); any other situation is handled once shown.
		if (shown != Situation.AnotherCharacterPlay)
			MainManager.situ = Situation.None;
		Destroy(gameObject);

		if (shown == Situation.Lose && !Artifact.JinBoos()) {
			// Beaten by the Jin boss before all artifacts are found: another hero takes a turn. The
			// hero popup shows the beaten one resting; the event leads to the next help.
			Common.PopupCreate("Popup_Character").GetComponent<CharacterPopup>().anotherCharEvent = true;
			Common.PopupCreate("Popup_Event");
		} else if (shown == Situation.AnotherCharacterPlay) {
			// The other hero is drawn free, over the open hero popup that SoloCharacterPopup.OnOk
			// picks it in.
			MainManager.ButtonSwitch = false;
			Common.PopupCreate("Popup_Gacha");
		}
	}
}
