using UnityEngine;

/// <summary>
/// The chapter map (Popup_Map): a chapter the hero has reached is played in the Game scene.
/// Chapter 21, the deep abyss, is entered from its beginning when picked here.
/// </summary>
public class MapControl : MonoBehaviour {

    /// <summary>
    /// The deep abyss was entered from the map: its monsters start at level 301 and go up with the
    /// stage (MonsterData.StageSetting), instead of continuing from the best stage.
    /// </summary>
    public static bool beginDeepAbyss = false;

    public void OnChapter(int chapter) {
        if (!MainManager.ButtonSwitch || chapter < 1 || chapter > UserData.UserChapter) {
            return;
        }
        beginDeepAbyss = chapter > 20;
        GameManager.SelectChapter = chapter;
        Application.LoadLevel("Game");
    }
}
