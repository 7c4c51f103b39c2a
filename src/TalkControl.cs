using UnityEngine;

/// <summary>
/// The talk box (GameManager.ui_talk): the hero's name, the boss's name and the current line.
/// GameManager.Talk and OnTalk fill and switch them.
/// </summary>
public class TalkControl : MonoBehaviour {

    public UILabel t_name;
    public UILabel t_bossname;
    public UILabel t_talk;
}
