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
        // A raid's hero switch (GameOverPopup.OnRaid) is for that raid only: the saved hero is back.
        if (RaidData.RaidBattle) {
            UserData.DataLoad<string>(ref UserData.selectCharacter, "selectCharacter");
        }
        // Whatever way a game was left, Main is not a raid (nor its breath) and no tutorial is open.
        RaidData.RaidBattle = false;
        FireBreathEvent.Ing = FireBreathEvent.FeverTime = false;
        RaidMapControl.SelectRaid = 0;
        TutoControl.tuto = false;

        // The saved hero runs over its chapter's background, as the hero popup's Select shows it.
        int map = UserData.UserChapter > 11 ? 11 : UserData.UserChapter;
        BgEffect = Instantiate(Resources.Load<GameObject>("Effects/_eff/BG/" + map)) as GameObject;
        for (int i = 0; i < Bg.Length; i++) {
            Bg[i].renderer.material.mainTexture = Resources.Load<Texture2D>("BG/Chapter" + map + "/Bg" + i);
        }
        SkeletonAnimation hero = mainCharacter.GetComponent<SkeletonAnimation>();
        hero.skeletonDataAsset = Resources.Load<SkeletonDataAsset>("Characters/Char" + UserData.SelectCharacter);
        hero.Reset();
        hero.AnimationName = "Run";
        mainCharacter.transform.position = UserData.SelectCharacter == 16 ? new Vector3(-0.35f, -0.06f, -0.001f) : new Vector3(-0.25f, -0.06f, 0f);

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
    /// The gacha button: a draw costs GachaControl.gachaGold, and the input stays locked until
    /// GachaControl shows what was drawn.
    /// </summary>
    public void OnGacha() {
        if (!ButtonSwitch) {
            return;
        }
        int price = UserData.EncToDecInt(GachaControl.gachaGold);
        if (UserData.UserGold >= price) {
            UserData.UserGold -= price;
            Refresh();
            ButtonSwitch = false;
            Common.PopupCreate("Popup_Gacha");
        } else {
            Common.PopupCreate("Popup_Message").GetComponent<MessagePopup>().Init("notenoughgold", true);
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
