using UnityEngine;

/// <summary>
/// The Main scene: the hero running over the background, the main UI and the gold. Its statics
/// are also used from the Game scene: the input lock, the loading popup, the situation to explain
/// on the way back, the background of a chapter and the gold label.
/// </summary>
public class MainManager : MonoBehaviour {

    public static MainManager instance;
    /// <summary>
    /// Global input lock: button handlers only act while it is true.
    /// </summary>
    public static bool ButtonSwitch = true;
    public static GameObject loadingPopup;
    public static HelpPopup.Situation situ = HelpPopup.Situation.None;
    // Set by MapShow: the Main scene opens on the chapter map.
    private static bool mapShow = false;

    public GameObject ui_main;
    public GameObject[] Bg = new GameObject[5];
    public GameObject BgEffect;
    public GameObject mainCharacter;
    public GameObject bt_fight;
    public UILabel t_Gold;

    void Awake() {
        instance = this;
    }

    void Start() {
        // Whatever way a raid was left, Main is not a raid.
        RaidData.RaidBattle = false;
        RaidMapControl.SelectRaid = 0;

        UserData.MusicLoad();
        Refresh();

        // A first raid clear pays its reward here; anything else that happened is explained.
        if (situ == HelpPopup.Situation.Raid1Clear || situ == HelpPopup.Situation.Raid2Clear) {
            Common.PopupCreate("Popup_RaidSuccess").GetComponent<RaidSuccessPopup>().Init();
        } else if (situ != HelpPopup.Situation.None) {
            Common.PopupCreate("Popup_Help").GetComponent<HelpPopup>().Init();
        }

        if (mapShow) {
            mapShow = false;
            Common.PopupCreate("Popup_Map");
        }
    }

    /// <summary>
    /// Shows the current gold in whichever scene is running.
    /// </summary>
    public static void Refresh() {
        string gold = UserData.UserGold.ToString("N0");
        if (instance) {
            instance.t_Gold.text = gold;
        }
        if (GameManager.instance) {
            GameManager.instance.t_Gold.text = gold;
        }
    }

    /// <summary>
    /// Leaves the Game scene for the Main scene's chapter map. stopMusic: the game's music still
    /// plays (ChapterClearPopup has already switched to the Main music); stopSound: the fight's
    /// sounds may still play.
    /// </summary>
    public static void MapShow(bool stopMusic, bool stopSound) {
        if (stopMusic) {
            SoundManager.StopMusicImmediately();
        }
        if (stopSound) {
            SoundManager.StopSFX();
        }
        mapShow = true;
        Application.LoadLevel("Main");
    }

    /// <summary>
    /// The Game scene's background layers show the chapter; chapters above 11 use chapter 11's.
    /// </summary>
    public static void BgChange(int chapter) {
        int map = chapter > 11 ? 11 : chapter;
        GameObject[] bg = GameManager.instance.Bg;
        for (int i = 0; i < bg.Length; i++) {
            if (bg[i] && bg[i].renderer) {
                bg[i].renderer.material.mainTexture = Resources.Load<Texture2D>("BG/Chapter" + map + "/Bg" + i);
            }
        }
    }

    /// <summary>
    /// Starts or stops the scrolling of the current scene's background layers.
    /// </summary>
    public static void BgMove(bool move) {
        GameObject[] bg = instance ? instance.Bg : GameManager.instance.Bg;
        for (int i = 0; i < bg.Length; i++) {
            if (bg[i] && bg[i].GetComponent<BgOffset>()) {
                bg[i].GetComponent<BgOffset>().enabled = move;
            }
        }
    }

    /// <summary>
    /// Replaces the Game scene's background effect with the chapter's (chapters above 11 use
    /// chapter 11's); a chapter without one gets none.
    /// </summary>
    public static void BgEffectCreate(int chapter) {
        GameManager game = GameManager.instance;
        if (game.bgEffect) {
            Destroy(game.bgEffect);
        }
        GameObject effect = Resources.Load<GameObject>("Effects/_eff/BG/" + (chapter > 11 ? 11 : chapter));
        game.bgEffect = effect ? Instantiate(effect) as GameObject : null;
    }
}
