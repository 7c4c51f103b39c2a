using UnityEngine;

/// <summary>
/// The chapter map (Popup_Map): a chapter the hero has reached is played in the Game scene.
/// Chapter 21, the deep abyss, goes on from the best stage when picked here.
/// </summary>
public class MapControl : MonoBehaviour {

    /// <summary>
    /// The deep abyss begins again: its monsters start at level 301 and go up with the stage
    /// (MonsterData.StageSetting), instead of continuing from the best stage. The map never asks it.
    /// </summary>
    public static bool beginDeepAbyss = false;

    public void OnChapter(int chapter) {
        if (!MainManager.ButtonSwitch || chapter < 1 || chapter > UserData.UserChapter) {
            return;
        }
        GameManager.SelectChapter = chapter;
        Application.LoadLevel("Game");
    }
}
