/*
 * Runs one battle scene. Awake loads the data tables and the selected character. Start prepares
 * stage or raid data and the background, then plays an intro that leads into a dialogue. When the
 * dialogue finishes, KeyboardSetting starts coroutine generators that spawn pooled keyboard
 * objects under keyBoards. OnAttack and OnSkill take the highest-typed keyboard from
 * KeyBoardManager.keyBoards and apply that type's effect. The combo counters drive bar speed and
 * the skill gauge through ComboPlus, ComboReset and ComboRefresh. Much of the state is static and
 * shared with other classes, so the static helpers that go through instance work only after Awake
 * has set it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening;

/// <summary>
/// Awake stores this component in the static instance field. Static helpers such as Action and
/// ComboRefresh reach the scene objects only through that field.
/// </summary>
public class GameManager : MonoBehaviour {

    /// <summary>
    /// Pool that holds keyboards, hud text, block and ouch effects, spark and snow effects. Every
    /// keyboard spawner in this class draws from it.
    /// </summary>
    public const string PoolName = "Effect";
    /// <summary>
    /// Per-character effect pool. The EffectPooling coroutine destroys and rebuilds it in Start and
    /// again on a raid ReStart.
    /// </summary>
    public const string CharPoolName = "CharEffect";

    [HideInInspector]
    public RaidData raidData;
    public GoogleAnalyticsV3 googleAnalytics;
    /// <summary>
    /// Assigned in Awake. The static methods in this class throw if they run before that.
    /// </summary>
    public static GameManager instance;
    public static AudioSource LoopSound;
    /// <summary>
    /// Taken from the same GameObject in Awake. KeyboardSetting clears its OnlyOne flag at the
    /// start of each round.
    /// </summary>
    public static GameResultSystem gameResultSystem;

    //레이어
    public GameObject[] Bg = new GameObject[5];
    public GameObject camera;
    public GameObject comboBlackBG;
    public GameObject p_keyBoard;
    public GameObject ui_popup;
    public UIPanel ui_game;
    public UIPanel ui_talk;
    public GameObject pl_bottom;
    public GameObject ui_hudtext;
    public GameObject barBackGound;

    //바
    public BarControl bar;

    //캐릭터
    public CharacterControl character;

    //몬스터
    public MonsterControl monster;

    //UI
    public UILabel t_combo;
    public UISlider sp_comboGage;
    public GameObject bt_skill;
    public GameObject bt_attack;
    public GameObject bt_pause;
    public UILabel t_chapter;
    public UIToggle tg_auto;
    public GameStageBarControl ssp_stagebar;
    public UILabel t_Gold;

    //기타
    private static string selectChapter = Lock.Encrypt("1");
    /// <summary>
    /// Read once in OnApplicationPause. When it is true, that pause opens no option popup, and the
    /// flag is then cleared, so it suppresses only one pause.
    /// </summary>
    public static bool adPlay = false;
    private string stage = Lock.Encrypt("1");
    public Transform keyBoards;
    /// <summary>
    /// Set to the encrypted true by OnSkill when the combo is above 9. Nothing in this class sets
    /// it back.
    /// </summary>
    public static string powerSkill = Lock.Encrypt("false");
    /// <summary>
    /// Bar speed. It starts at 0.5 and is replaced by BasicSpeed (0.6 plus 0.05 per comboSpeed
    /// step) whenever the combo or bar speed is reset or raised.
    /// </summary>
    public static float speed = 0.5f;
    /// <summary>
    /// Slow factor. It is 1 normally and 0.5 right after a NagativeBossSlow hit, and FadeOutSlow
    /// raises it back to 1.
    /// </summary>
    public static float slow = 1;
    /// <summary>
    /// Encrypted flag set by a NagativeBossSilent hit. While it reads true, OnSkill does nothing
    /// and the skill icon shows Icon_Silent.
    /// </summary>
    public static string silent = Lock.Encrypt("false");
    /// <summary>
    /// Gates OnAttack and OnSkill. It turns true only at the end of KeyboardSetting and false while
    /// a skill plays.
    /// </summary>
    public static bool touchEnable = false;
    /// <summary>
    /// Combo count, kept as an encrypted string. UserData.EncPlus adds to it and
    /// UserData.EncToDecInt reads it back.
    /// </summary>
    public static string combo = Lock.Encrypt("0");
    /// <summary>
    /// Kept apart from combo because BarSpeedReset zeroes the bar speed at each round start while
    /// the combo carries over.
    /// </summary>
    public static string comboSpeed = Lock.Encrypt("0");
    /// <summary>
    /// Rows from StageLevelDB, loaded again in every Awake. Being static, they stay after the scene
    /// unloads.
    /// </summary>
    public static List<string[]> StageDB = new List<string[]>();
    public static List<string[]> StageType = new List<string[]>();
    public static bool JinBossAnswer = false;
    /// <summary>
    /// Static and stored encrypted, so the chosen chapter survives scene loads. Its value decides
    /// which Init branch runs, which chapter name is shown and which dialogue key is used.
    /// </summary>
    public static int SelectChapter {
        get {
            return UserData.EncToDecInt( selectChapter );
        }
        set{
            
            selectChapter = Lock.Encrypt( value.ToString() );
        }
    }

    /// <summary>
    /// Stored as the encrypted text of a bool and parsed back on every read. It starts as true.
    /// </summary>
    public bool ContinueEnable {
        get {
            return bool.Parse( Lock.Decrypt( continueEnable ) );
        }
        set {
            continueEnable = Lock.Encrypt( value.ToString() );
        }
    }
    private string continueEnable = Lock.Encrypt( "true" );

    /// <summary>
    /// Has no initial value. Start fills it from Artifact.Immortal(), so ImmortalEnable holds a
    /// value only once Start has run.
    /// </summary>
    private string immortalEnable;

    public bool ImmortalEnable {
        get {
            return bool.Parse( Lock.Decrypt( immortalEnable ) );
        }
        set {
            immortalEnable = Lock.Encrypt( value.ToString() );
        }
    }

    /// <summary>
    /// Stage number within the chapter. When it is 1, Start plays the intro and TalkComplete passes
    /// first as true to KeyboardSetting.
    /// </summary>
    public int Stage {
        get {
            return UserData.EncToDecInt( stage );
        }
        set {
            stage = Lock.Encrypt(value.ToString());
        }
    }

    //1~10 talk 카운트
    public int talkCount = 0;
    /// <summary>
    /// Lines of the current dialogue, made by splitting the localized text on '&amp;'. talkCount
    /// indexes the line on screen.
    /// </summary>
    public List<string> talk = new List<string>();

    /// <summary>
    /// Chooses the dialogue key in Talk and decides what TalkComplete does when the dialogue ends.
    /// </summary>
    public GameEnum.Talk talkSituation = GameEnum.Talk.Start;

    /// <summary>
    /// Encrypted bool, parsed from its text on every read, in the same way as ContinueEnable.
    /// </summary>
    private string lastStage = Lock.Encrypt( "false" );

    public bool LastStage {
        get {
            return bool.Parse( Lock.Decrypt( lastStage ) );
        }
        set {
            lastStage = Lock.Encrypt( value.ToString() );
        }
    }

    public Transform sp_light;
    public GameObject bgEffect;
    public Transform snowEffect;
    /// <summary>
    /// Ten generator slots filled by KeyBoardMakeTaskSetting. NormalKeyboardSetting starts them in
    /// shuffled order, and slot indices match the stage flags 0 to 6 plus the raid slots 7 to 9.
    /// </summary>
    public Task[] KeyBoardMakeTask = new Task[10];
    /// <summary>
    /// Spawns positive keyboards on a timer. KeyBoardPause, KeyBoardStop and KeyBoardUnPause act on
    /// it along with the ten slots.
    /// </summary>
    public Task PositiveKeyBoardMakeTask;
    /// <summary>
    /// Three skill-gauge effects. ComboRefresh turns on entry 0, 1 or 2 as the combo passes 5, 10
    /// and 20.
    /// </summary>
    public ParticleSystem[] skilleff = new ParticleSystem[3];

    /// <summary>
    /// Start delay for the boss keyboard generators. KeyboardSetting rebuilds it each round, and
    /// each boss coroutine reads it on its first wait.
    /// </summary>
    float bossDelay = 0;

    /// <summary>
    /// Wait between timed positive spawns: 5 s while fewer than 4 positives exist, 10 s otherwise.
    /// </summary>
    private float positiveKeyBoardRegenTime = 5f;

    private void Update() {
        // Escape opens the option popup, but only when OptionPopup.popup is null, so repeated
        // presses do not stack popups.
        if ( Input.GetKeyDown(KeyCode.Escape ) ) {
            if (OptionPopup.popup != null) {
                return;
            }
            Common.PopupCreate( "Popup_GameOption");
        }
    }

    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus) {
            // Pausing the app opens the option popup only when ui_popup has no children, no popup
            // is registered and adPlay is false.
            if (ui_popup.transform.childCount == 0 && (PopupController.popups.Count == 0 && !adPlay)) {
                Common.PopupCreate("Popup_GameOption");
            }
            adPlay = false;
        }
    }

    private void Awake() {
        // Resets the popup depth before any popup is created in this scene.
        PopupController.popupDepth = 0;
        instance = GetComponent<GameManager>();
        gameResultSystem = GetComponent<GameResultSystem>();
        // Finds the background layers by name, BG_0 through BG_4, which fills the five-slot Bg
        // array.
        for (int i = 0; i < 5; i++) {
            Bg[i] = GameObject.Find( "BG_" + i);
        }
        UserData.LanguageLoad();
        // Turns off 2D collisions between Default and Reward, between Reward objects themselves,
        // and between Floor and Default.
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Default"), LayerMask.NameToLayer("Reward"));
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Reward"), LayerMask.NameToLayer("Reward"));
        Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer("Floor"), LayerMask.NameToLayer("Default"));
        LoopSound = GameObject.Find("LoopSound").audio;
        // In test mode the character attribute table must be loaded before the character prefab
        // below is created.
        if (GetComponent<TestMode>().enabled) {
            UserData.characterAttribute = CSVLoader.LoadCSVtoList(Resources.Load<TextAsset>("CharacterInfo").text);
            GetComponent<TestMode>().Init();
        }
        // Builds the prefab path from the character index. For example, SelectCharacter 3 loads
        // "Characters/Character3".
        character = ( (GameObject)Instantiate( Resources.Load<GameObject>( "Characters/Character" + UserData.SelectCharacter ) ) ).GetComponent<CharacterControl>();

        // The monster tables go into static MonsterData fields here, before Start calls
        // MonsterData.StageSetting.
        MonsterData.DB = CSVLoader.LoadCSVtoList( Resources.Load<TextAsset>( "MonsterDB" ).text );
        MonsterData.TypeDB = CSVLoader.LoadCSVtoList( Resources.Load<TextAsset>( "MonsterTypeDB" ).text );
        MonsterData.BossDB = CSVLoader.LoadCSVtoList( Resources.Load<TextAsset>( "BossDB" ).text );
        MonsterData.DropItem = CSVLoader.LoadCSVtoList( Resources.Load<TextAsset>( "DropItem" ).text );
        // DeepAbyssDB is a JSON array of string-to-string dictionaries, unlike the CSV tables
        // around it.
        MonsterData.DeepAbyssDB = JsonFx.Json.JsonReader.Deserialize<Dictionary<string, string>[]>( Resources.Load<TextAsset>( "DeepAbyssDB" ).text );

        StageDB = CSVLoader.LoadCSVtoList( Resources.Load<TextAsset>( "StageLevelDB" ).text );
        StageType = CSVLoader.LoadCSVtoList( Resources.Load<TextAsset>( "StageTypeDB" ).text );
    }

    private void Start() {
        // Raises the localize event only when it has subscribers, so labels pick up the language
        // loaded in Awake.
        if ( Localization.onLocalize != null )
            Localization.onLocalize();
        // Starts the analytics session. OnDestroy stops it.
        googleAnalytics.StartSession();

        // Reports a GameStart retention event.
        IgaworksManager.AdbrixRetention("GameStart");

        // Runs across a frame: the character effect pool is destroyed, then recreated on the next
        // frame.
        StartCoroutine(EffectPooling());
        UserData.MusicLoad();
        SoundManager.StopMusicImmediately();
        // Static fields keep their values across scene loads, so touch, combo, slow and silent are
        // reset by hand here.
        touchEnable = false;
        GameManager.combo = Lock.Encrypt( "0" );
        slow = 1;
        silent = Common.False;
        // Local copy that hides the static combo. It is always 0 at this point, so the label reads
        // "0 Combo".
        int combo = UserData.EncToDecInt( GameManager.combo );
        t_combo.text = combo + " Combo";
        sp_comboGage.value = 0;
        int chapter = GameManager.SelectChapter;
        tg_auto.value = UserData.Auto;

        // Concatenating with "" turns the bool into its text, "True" or "False", which bool.Parse
        // in ImmortalEnable accepts.
        immortalEnable = Lock.Encrypt(Artifact.Immortal() + "" );
        ssp_stagebar.Init();

        bar.transform.position = KeyBoardManager.leftPos;
        
        // A raid sets chapter to 10 for the background and builds the RaidData object. Otherwise
        // MonsterData prepares the normal stage.
        if ( RaidData.RaidBattle ) {
            chapter = 10;
            raidData = ( (GameObject)Instantiate( Resources.Load<GameObject>( "RaidData" ) ) ).GetComponent<RaidData>();
            raidData.StageSetting();
        }
        else {
            MonsterData.StageSetting();
        }

        MainManager.BgChange( chapter );
        MainManager.BgMove( false );
        MainManager.BgEffectCreate( chapter );
        // Frees assets no longer referenced after the background swap and the table loads.
        Resources.UnloadUnusedAssets();
        // Raids return early and go through RaidStartAnimation, which leads into the RaidStart
        // dialogue.
        if (RaidData.RaidBattle) {
            StartCoroutine( RaidStartAnimation() );
            return;
        }
        // The tutorial popup appears only for chapter 1, stage 1, character 0 before the tutorial
        // is cleared. Test mode skips it and goes straight to the chapter intro.
        if (Stage == 1 && SelectChapter == 1 && UserData.SelectCharacter == 0 && !UserData.TutoClear) {
            if (!GetComponent<TestMode>().enabled) {
                Common.PopupCreate("Popup_Tuto");
            } else {
                StartCoroutine(ChapterAnimation());
            }
        } else if (Stage == 1) {
            // The JinBoss popup replaces the intro on a Jin boss stage unless this fight already
            // ended in JinBossNotFight. When Stage is above 1, neither branch runs and nothing
            // here starts the battle.
            if (MonsterData.Type == GameResultSystem.JinBossType && MonsterData.stageType == MonsterData.StageType.Boss && talkSituation != GameEnum.Talk.JinBossNotFight) {
                Common.PopupCreate("Popup_JinBoss");
            } else {
                StartCoroutine(ChapterAnimation());
            }
        }
    }

    public void ReStart() {
        // In a raid, the character effect pool and the fire breath event are rebuilt before the
        // retry.
        if ( raidData ) {
            StartCoroutine( EffectPooling() );
            raidData.GetComponent<FireBreathEvent>().Init();
        }
        character.PlayAnimation("Wait", true);
        character.HpMax();
        // Passes reStart as true, so Init takes its first branch and goes straight to
        // KeyboardSetting(true) with no dialogue.
        Init(true, true);
    }

    public void Init(bool first = false, bool reStart = false)
    {
        // Clears the breath flags before monster creation. While FireBreathEvent.Ing stays true,
        // every spawner returns without spawning.
        FireBreathEvent.Ing = false;
        FireBreathEvent.FeverTime = false;

        //레이드 몬스터 생성
        if ( RaidData.RaidBattle ) {
            RaidData.MonsterCreate( reStart );
        } else {
            MonsterData.MonsterCreate(reStart);
        }

        slow = 1;
        silent = Common.False;

        //몬스터 타입체크
        MonsterData.StageType stageType = MonsterData.stageType;
        string type = MonsterData.Type;
        //시작
        if (reStart) {
            StartCoroutine(KeyboardSetting(reStart));
        }
        //일반 몬스터라면
        else if (stageType != MonsterData.StageType.Boss) {
            // Normal stages start keyboards at once. first decides whether the combo is reset and
            // the four opening positive keyboards are spawned.
            StartCoroutine(KeyboardSetting(first));
        }
        else if (stageType == MonsterData.StageType.Boss && SelectChapter >= 11 && type != GameResultSystem.JinBossType) {
            // For example, chapter 21 restarts keyboards with first as true, resetting the combo,
            // while chapter 15 keeps the combo and skips the opening positives.
            if (SelectChapter > 20) {
                StartCoroutine(KeyboardSetting(true));
            }
            else
                StartCoroutine(KeyboardSetting(false));
        }
        //보스이고 1~10층
        else if (stageType == MonsterData.StageType.Boss && SelectChapter < 11) {
            // Test mode skips the boss dialogue on chapters 1 to 10.
            if (GetComponent<TestMode>().enabled) {
                StartCoroutine(KeyboardSetting(true));
            }
            else {
                instance.talkSituation = GameEnum.Talk.Boss;
                // -10 is the sentinel that tells Talk to use SelectChapter, limited to 11.
                instance.Talk(-10);
            }
        }
        //진 보스라면
        else if (stageType == MonsterData.StageType.Boss && type == GameResultSystem.JinBossType && !UserData.EnctoDecBool(UserData.bossClear)) {
            // Without the artifact, the dialogue is JinBossNotFight, after which TalkComplete
            // returns without starting keyboards.
            if (!Artifact.JinBoos()) {
                instance.talkSituation = GameEnum.Talk.JinBossNotFight;
            } else {
                instance.talkSituation = GameEnum.Talk.JinBossFight;
            }
            instance.Talk();
        }
        else if (stageType == MonsterData.StageType.Boss && type == GameResultSystem.JinBossType && SelectChapter == 11 && UserData.EnctoDecBool(UserData.bossClear)) {
            instance.talkSituation = GameEnum.Talk.Boss;
            instance.Talk();
        }
        //20층 보스라면
        else if (stageType == MonsterData.StageType.Boss && SelectChapter == 20) {
            instance.talkSituation = GameEnum.Talk.Boss;
            instance.Talk();
        }

    }

    //씬에 스테이지와 챕터 보여주는 연출
    IEnumerator ChapterAnimation() {
        // Chapters above 11 share one name. For example, chapter 14 uses the key "chaptername11".
        int chapter = SelectChapter > 11 ? 11 : SelectChapter;
        instance.t_chapter.GetComponent<UILocalize>().key = "chaptername" + chapter;
        instance.t_chapter.GetComponent<UILocalize>().OnLocalize();
        instance.t_chapter.animation.Play("Chapter");
        // Waits the full length of the Chapter clip, then opens the dialogue for the current
        // talkSituation, which is Start on a fresh scene.
        yield return new WaitForSeconds(instance.t_chapter.animation.GetClip("Chapter").length);
        Talk();
    }

    IEnumerator RaidStartAnimation() {
        // The title comes from the selected raid, as "raidlongname" followed by the raid number.
        instance.t_chapter.GetComponent<UILocalize>().key = "raidlongname" + RaidMapControl.SelectRaid;
        instance.t_chapter.GetComponent<UILocalize>().OnLocalize();
        instance.t_chapter.animation.Play( "Chapter" );
        yield return new WaitForSeconds( instance.t_chapter.animation.GetClip( "Chapter" ).length );
        // Set before Talk so that TalkComplete later starts keyboards and attaches a
        // FireBreathEvent.
        talkSituation = GameEnum.Talk.RaidStart;
        Talk();
    }

    /// <summary>
    /// Lets callers that cannot run coroutines start a round. Its comboreset defaults to false,
    /// while KeyboardSetting's defaults to true.
    /// </summary>
    public void KeyboardSettingBridge(bool first = false, bool comboreset = false) {
        StartCoroutine(KeyboardSetting(first, comboreset));
    }

    public IEnumerator KeyboardSetting(bool first = false, bool comboreset = true )
    {
        //사운드 매니저에서 전 곡까지 재생되는 거 방지
        SoundManager.SetCrossDuration(0);
        // Cross-fade time is 0 while the Game track is chosen, so the previous track does not play
        // through, and is then set back to 3.
        SoundManager.PlayConnection("Game");
        SoundManager.SetCrossDuration(3);
        gameResultSystem.OnlyOne = false;
        bossDelay = 0;
        // Zeroes only comboSpeed, so the bar starts each round at 0.6 while the combo count
        // carries over unless comboreset applies.
        BarSpeedReset();
        character.Init();
        KeyBoardManager.NagativeInit();
        bar.transform.position = KeyBoardManager.leftPos;
        // On a first round, one frame passes before KeyBoardManager.Init, the optional combo reset
        // and the four opening positive keyboards (start as true).
        if (first)
        {
            yield return null;

            if (comboreset) {
                ComboReset();
            }

            KeyBoardManager.Init();
            PositiveKeyBoardMake("positive", first);
        }
        
        // Unlike the slots filled by KeyBoardMakeTaskSetting, this Task is built without the false
        // argument they pass, and nothing here calls Start on it.
        PositiveKeyBoardMakeTask = new Task(PositiveKeyBoardMake());
        KeyBoardMakeTaskSetting();
        StartCoroutine(NormalKeyboardSetting());
        // Base delay for boss keyboards: the distance of badRegenTime from 1.5 s, plus 1 to 2 s.
        // For example, badRegenTime 2.0 gives 0.5 + 1.0..2.0, so 1.5 to 2.5 s.
        bossDelay = (Mathf.Abs(UserData.EncToDecFloat(MonsterData.badRegenTime) - 1.5f)) + UnityEngine.Random.Range(1f, 2f);
        // bossCount is 0 for the first enabled boss generator, so its term adds nothing. With
        // flags 7 and 9 set, HardShield waits the base delay and BarTeleport waits that plus
        // Range(3,5)×1. Each coroutine runs to its first wait inside StartCoroutine, so it takes
        // the value current at that moment.
        int bossCount = 0;
        if (MonsterData.keyBoardEnableByStage[7]) {
            bossDelay += UnityEngine.Random.Range(3f, 5f) * bossCount;
            StartCoroutine(HardShieldKeyBoardMake());
            bossCount++;
        }
        if (MonsterData.keyBoardEnableByStage[8]) {
            bossDelay += UnityEngine.Random.Range(3f, 5f) * bossCount;
            StartCoroutine(VeryHardShieldKeyBoardMake());
            bossCount++;
        }
        if (MonsterData.keyBoardEnableByStage[9]) {
            bossDelay += UnityEngine.Random.Range(3f, 5f) * bossCount;
            StartCoroutine(BarTeleportKeyBoardMake());
            bossCount++;
        }
        if (MonsterData.keyBoardEnableByStage[10]) {
            bossDelay += UnityEngine.Random.Range(3f, 5f) * bossCount;
            StartCoroutine(TwoFaceKeyBoardMake());
            bossCount++;
        }
        if (MonsterData.keyBoardEnableByStage[11]) {
            bossDelay += UnityEngine.Random.Range(3f, 5f) * bossCount;
            StartCoroutine(ArrangeKeyBoardMake());
            bossCount++;
        }
        if (MonsterData.keyBoardEnableByStage[12]) {
            bossDelay += UnityEngine.Random.Range(3f, 5f) * bossCount;
            StartCoroutine(SilentKeyBoardMake());
            bossCount++;
        }
        if (MonsterData.keyBoardEnableByStage[13]) {
            bossDelay += UnityEngine.Random.Range(3f, 5f) * bossCount;
            StartCoroutine(VeryBoomKeyBoardMake());
            bossCount++;
        }
        if (MonsterData.keyBoardEnableByStage[14]) {
            bossDelay += UnityEngine.Random.Range(3f, 5f) * bossCount;
            StartCoroutine(SlowKeyBoardMake());
            bossCount++;
        }

        
        // Input opens only after every generator has been started and, on a first round, after the
        // one-frame wait.
        touchEnable = true;
        KeyBoardManager.stop = false;
    }

    IEnumerator NormalKeyboardSetting() {
        // Collects the stage flags 0 to 6 that are set. Each index is also the slot in
        // KeyBoardMakeTask that spawns that kind.
        List<int> keyboardStartArrange = new List<int>();
        for (int i = 0; i < 7; i++) {
            if (MonsterData.keyBoardEnableByStage[i]) {
                keyboardStartArrange.Add(i);
            }
        }
        if (RaidData.RaidBattle) {
            // In raids, flags from index 15 upward are mapped to task slots 7 and up (i - 8).
            // KeyBoardMakeTask has only 10 slots, so index 17 is the highest that maps to a valid
            // slot.
            for (int i = 15; i < MonsterData.keyBoardEnableByStage.Count; i++) {
                keyboardStartArrange.Add((i - 8));
            }
        }
        // Swaps each position with a random position anywhere in the list, so the order in which
        // the generators start varies each round.
        for (int i = 0; i < keyboardStartArrange.Count; i++) {
            int temp = 0;
            int rd = UnityEngine.Random.Range(0, keyboardStartArrange.Count);
            temp = keyboardStartArrange[rd];
            keyboardStartArrange[rd] = keyboardStartArrange[i];
            keyboardStartArrange[i] = temp;
        }
        // The first generator starts after baseTime minus modTime, and each next one baseTime
        // later. For example, baseTime 3, modTime 1 and three kinds start at 2, 5 and 8 s.
        yield return new WaitForSeconds(UserData.EncToDecFloat(MonsterData.baseTime) - UserData.EncToDecFloat(MonsterData.modTime));
        for (int i = 0; i < keyboardStartArrange.Count; i++) {
            KeyBoardMakeTask[keyboardStartArrange[i]].Start();
            yield return new WaitForSeconds(UserData.EncToDecFloat(MonsterData.baseTime));
        }

    }

    /// <summary>
    /// Called by Invoke one second after a NagativeBossSilent hit. It clears the flag, and
    /// ComboRefresh restores the skill icon.
    /// </summary>
    public void Silent() {
        silent = Common.False;
        ComboRefresh();
    }

    void Slow() {
        // Removes the snow effect from the bar, then starts the fade by name so a new slow hit can
        // stop it with StopCoroutine.
        PathologicalGames.PoolManager.Pools[PoolName].Despawn(snowEffect);
        StartCoroutine("FadeOutSlow");
    }


    IEnumerator FadeOutSlow() {
        // Raises slow by 0.5 per second, so from 0.5 it returns to about 1 in one second. The last
        // step is then set to exactly 1.
        while (slow < 1) {
            slow += Time.deltaTime * 0.5f;
            yield return null;
        }
        slow = 1;
    }

    public void DefEvasion( int damage , string animationName , string soundName) {
        float pos;
        // Damage 0 means a block: block text, the block effect and a short step to x -0.28. Any
        // other value, such as -1 from Action, shows Dodged and steps to x -0.35.
        if ( damage == 0 ) {
            PathologicalGames.PoolManager.Pools[PoolName].Spawn( "HudText" ).GetComponent<HudTextControl>().Spawn( damage, instance.character.gameObject.transform.position, HudTextControl.AttackType.Block, 1 );
            pos = -0.28f;
            PathologicalGames.PoolManager.Pools[PoolName].Spawn(MonsterData.block, 0.5f);
        }
        else {
            PathologicalGames.PoolManager.Pools[PoolName].Spawn( "HudText" ).GetComponent<HudTextControl>().Spawn( damage, instance.character.gameObject.transform.position, HudTextControl.AttackType.Dodged, 1.2f );
            pos = -0.35f;
        }

        monster.Attack(false, true);
            // Plays the dodge only when the character is not attacking or in a combo, so it never
            // cuts into those animations. The tween moves to the target and yoyos back over two
            // 0.15 s loops, 0.3 s in all.
            if (!instance.character.spine.AnimationName.Contains("Attack") && !instance.character.spine.AnimationName.Contains("Combo") ) {
                character.spine.timeScale = 3f;
                character.spine.AnimationName = animationName;
            DOTween.To(() => character.transform.position, delegate (Vector3 pNewValue) {
                character.transform.position = pNewValue;
            }, new Vector3(pos
                , -0.06f, 0), 0.15f).SetEase(Ease.Linear).SetLoops(2, LoopType.Yoyo).Play();
            SoundManager.PlaySFX(soundName);
        }
    }

    public void OnAttackButton() {

        // During fever time a tap always attacks, even in auto mode. Otherwise auto mode ignores
        // manual taps.
        if (FireBreathEvent.FeverTime) {
            OnAttack();
            return;
        }
        if (UserData.Auto) {
            return;
        }
        OnAttack();
    }
    public void OnAttack()
    {
        // Input is ignored while touchEnable is false, for example during a skill or before
        // KeyboardSetting finishes.
        if (touchEnable)
        {
            //일단 OnAttack으로 들어오면 키보드 갯수 검사
            if ( KeyBoardManager.keyBoards.Count > 0 ) {
                GameObject attackKeyBoard = null;
                // Sorting by type and then reversing puts the keyboard with the highest enum value
                // first, so it is the one hit.
                KeyBoardManager.keyBoards.Sort(new KeyBoardTypeComparer());
                KeyBoardManager.keyBoards.Reverse();

                attackKeyBoard = KeyBoardManager.keyBoards[0];

                attackKeyBoard.GetComponent<KeyBoardControl>().hp -= 1;
                //destroy할 키보드 리스트에서 삭제
                KeyBoardManager.keyBoards.Remove(attackKeyBoard);
                KeyBoardManager.Type type = attackKeyBoard.GetComponent<KeyBoardControl>().type;
                if (attackKeyBoard.GetComponent<KeyBoardControl>().hp < 1) {

                    // Negative keyboards are recognised by "Nagative" in the type name. Killing
                    // one triggers its type effect, then a block and a small positive spawn.
                    if (type.ToString().Contains("Nagative")) {
                        if ( type == KeyBoardManager.Type.NagativeBoom ) {
                            // Walks backwards because Disapeear may change this range list. Boss
                            // blocks and the breath's fire pieces inside the range are left alone.
                            for ( int i = attackKeyBoard.GetComponentInChildren<BoomRangeControl>().KeyBoard.Count - 1; i >= 0; i-- ) {
                                GameObject keyboard = attackKeyBoard.GetComponentInChildren<BoomRangeControl>().KeyBoard[i];
                                if (!keyboard.GetComponent<KeyBoardControl>().type.ToString().Contains("Boss") && !keyboard.GetComponent<KeyBoardControl>().type.ToString().StartsWith("FireBreath")) {
                                    keyboard.GetComponent<KeyBoardControl>().Disapeear(true);
                                }
                            }

                            attackKeyBoard.GetComponentInChildren<BoomRangeControl>().KeyBoard.Clear();
                        } else if (type == KeyBoardManager.Type.NagativeHole) {
                            // Every keyboard in the hole's range is pulled toward the hole's
                            // position. The range list is then emptied.
                            for ( int i = attackKeyBoard.GetComponentInChildren<HoleRangeControl>().KeyBoard.Count - 1; i >= 0; i-- ) {
                                GameObject keyboard = attackKeyBoard.GetComponentInChildren<HoleRangeControl>().KeyBoard[i];
                                keyboard.GetComponent<KeyBoardControl>().BlackHole( attackKeyBoard.transform.position );
                            }

                            attackKeyBoard.GetComponentInChildren<HoleRangeControl>().KeyBoard.Clear();
                        } else if (type == KeyBoardManager.Type.NagativeScrap) {
                            // Splits into two NagativeBad keyboards at the same spot, knocked back
                            // 0.1 and 0.3 so they separate. Each takes the next totalBadCount as
                            // its id.
                            for (int i = 0; i < 2; i++) {
                                KeyBoardManager.totalBadCount++;
                                Transform keyBoard = PathologicalGames.PoolManager.Pools[PoolName].Spawn("KeyBoard");
                                keyBoard.tag = "NagativeKeyBoard";
                                keyBoard.transform.parent = keyBoards;
                                keyBoard.GetComponent<KeyBoardControl>().Init(KeyBoardManager.Type.NagativeBad, KeyBoardManager.totalBadCount);
                                keyBoard.transform.position = attackKeyBoard.transform.position;
                                keyBoard.GetComponent<KeyBoardControl>().KnockBack(0.1f + (0.2f * i));

                            }
                        } else if (type == KeyBoardManager.Type.NagativeFire) {
                            // Removes up to two keyboards tagged KeyBoard whose type is not above
                            // Good in enum order, scanning from the end of the found array.
                            int count = 2;
                            GameObject[] keyboards = GameObject.FindGameObjectsWithTag("KeyBoard");
                            for (int i = keyboards.Length - 1; i >= 0 ; i--) {
                                if (keyboards[i].GetComponent<KeyBoardControl>().type > KeyBoardManager.Type.Good) continue;
                                keyboards[i].GetComponent<KeyBoardControl>().Disapeear( true );
                                KeyBoardManager.keyBoards.Remove(keyboards[i]);
                                count--;
                                if (count == 0) {
                                    break;
                                }
                            }
                        }

                        DefEvasion(0, "Defense", "Shield");

                        // Positive keyboards are spawned with the "nagative" rule, which adds
                        // fewer than a positive hit does.
                        PositiveKeyBoardMake("nagative");
                    }
                    else if ( type == KeyBoardManager.Type.FireBreath ) {
                        // Decrements the fire breath count but never lets it go below 0. For
                        // example, 0 becomes -1 and is then set to 0.
                        KeyBoardManager.totalFireBreathCount = --KeyBoardManager.totalFireBreathCount < 0 ? 0 : KeyBoardManager.totalFireBreathCount;
                        character.attackType = KeyBoardManager.AttackType.Normal;
                        // Integer Random.Range excludes the upper bound, so this picks Attack_1,
                        // Attack_2 or Attack_3.
                        int atkType = UnityEngine.Random.Range( 1, 4 );
                        character.spine.timeScale = 3f;
                        character.spine.AnimationName = string.Empty;
                        character.spine.AnimationName = "Attack_" + atkType;
                    }
                    else if ( type == KeyBoardManager.Type.FireBreathX ) {
                        raidData.GetComponent<FireBreathEvent>().XFail();
                    }
                    else {
                        //히트
                        if (UserData.SelectCharacter == 16) {
                            HunterPassiveSkill();
                        }
                        PositiveKeyBoardMake("positive");
                        Action(type);
                    }

                    // The killed keyboard disappears only after its effect has run, because the
                    // effects above read its position and range lists.
                    attackKeyBoard.GetComponent<KeyBoardControl>().Disapeear(true);

                }
                else { //HP가 0이 아니라면

                    // Shield types that survive show sparks. Only the boss hard shield and the
                    // fast shield are knocked back.
                    if (type.ToString().Contains( "Shield" ) ) {
                        PathologicalGames.PoolManager.Pools[PoolName].Spawn( "SparkEffect", attackKeyBoard.transform.position, this.transform.rotation, 0.5f );
                        if (type == KeyBoardManager.Type.NagativeBossHardShield || type == KeyBoardManager.Type.NagativeFastShield ) {
                            attackKeyBoard.GetComponent<KeyBoardControl>().KnockBack( 0.15f );
                        }

                        if ( type != KeyBoardManager.Type.NagativeBossHardShield && type != KeyBoardManager.Type.NagativeBossVeryHardShield ) {
                            // The sprite name carries the remaining hp. For example,
                            // NagativeShield at hp 2 becomes "KeyBoard_NagativeShield2". Boss hard
                            // and very hard shields keep their sprite.
                            attackKeyBoard.GetComponent<tk2dSprite>().SetSprite( "KeyBoard_" + type + attackKeyBoard.GetComponent<KeyBoardControl>().hp );
                        }
                    } else if (type.ToString().Contains("Teleport")) {
                        PathologicalGames.PoolManager.Pools[PoolName].Spawn("HudText").GetComponent<HudTextControl>().Spawn(-2, instance.bar.transform.position, HudTextControl.AttackType.Condition, 0.8f);
                        int pos = UnityEngine.Random.Range(0, 2);
                        // The bar jumps at random to the left or right position.
                        instance.bar.transform.localPosition = pos == 0 ? KeyBoardManager.leftPos : KeyBoardManager.rightPos;
                        attackKeyBoard.GetComponent<KeyBoardControl>().KnockBack(0.15f);
                    } else if ( type.ToString().Contains( "TwoFace" ) ) {
                        // While Face is true, the hit counts as touching a bad keyboard. The early
                        // return skips the block, the positive spawn and ComboPlus.
                        if ( attackKeyBoard.GetComponent<TwoFaceKeyBoardControl>().Face ) {
                            attackKeyBoard.GetComponent<KeyBoardControl>().KnockBack(0.15f);
                            Action(KeyBoardManager.Type.NagativeBad);
                            return;
                        }
                        attackKeyBoard.GetComponent<KeyBoardControl>().KnockBack(0.3f);

                    } else if ( type == KeyBoardManager.Type.NagativeBossArrange ) {
                        int count = 1;
                        // The name toggles the keyboard between two states. From name + "1" it
                        // goes to state 2 with speed ×4; from any other name it goes to state 1
                        // with speed ×0.25.
                        if (attackKeyBoard.name == type.ToString() + 1) {
                            count++;
                        }
                        attackKeyBoard.GetComponent<KeyBoardControl>().Speed *= attackKeyBoard.name == type.ToString() + 1 ? 4 : 0.25f;
                        attackKeyBoard.gameObject.name = type.ToString() + count;
                        attackKeyBoard.GetComponent<tk2dSprite>().SetSprite("KeyBoard_" + type + count);
                        attackKeyBoard.GetComponent<KeyBoardControl>().KnockBack(0.15f);
                        DefEvasion(0, "Defense", "Shield");
                    } else if ( type == KeyBoardManager.Type.NagativeBossVeryBoom ) {
                        // Clears every non-boss keyboard in the blast range, then empties the
                        // range list. The boss keyboard itself only gets knocked back.
                        for (int i = attackKeyBoard.GetComponentInChildren<BoomRangeControl>().KeyBoard.Count - 1; i >= 0; i--) {
                            GameObject keyboard = attackKeyBoard.GetComponentInChildren<BoomRangeControl>().KeyBoard[i];
                            if (!keyboard.GetComponent<KeyBoardControl>().type.ToString().Contains("Boss")) {
                                keyboard.GetComponent<KeyBoardControl>().Disapeear(true);
                            }
                        }

                        attackKeyBoard.GetComponentInChildren<BoomRangeControl>().KeyBoard.Clear();
                        attackKeyBoard.GetComponent<KeyBoardControl>().KnockBack(0.15f);
                    } else if ( type == KeyBoardManager.Type.NagativeBossSilent ) {
                        PathologicalGames.PoolManager.Pools[PoolName].Spawn( "HudText" ).GetComponent<HudTextControl>().Spawn( -4, instance.bar.transform.position, HudTextControl.AttackType.Condition, 0.8f );
                        Common.Find(bt_skill, "Sprite").GetComponent<UISprite>().spriteName = "Icon_Silent";
                        for (int i = 0; i < skilleff.Length; i++) {
                            skilleff[i].gameObject.SetActive(false);
                        }
                        silent = Common.True;
                        // Cancelling first means repeated silent hits restart the one-second timer
                        // instead of stacking calls.
                        CancelInvoke("Silent");
                        Invoke("Silent", 1);
                        attackKeyBoard.GetComponent<KeyBoardControl>().KnockBack(0.15f);
                    } else if ( type == KeyBoardManager.Type.NagativeBossSlow ) {
                        // Stops any fade in progress and any pending Slow call, so each hit holds
                        // slow at 0.5 for a fresh 2 s.
                        StopCoroutine("FadeOutSlow");
                        CancelInvoke("Slow");
                        slow = 0.5f;
                        PathologicalGames.PoolManager.Pools[PoolName].Spawn("HudText").GetComponent<HudTextControl>().Spawn(-5, attackKeyBoard.transform.position, HudTextControl.AttackType.Condition, 0.8f);
                        // The snow effect is spawned only if it is not already out, so repeated
                        // hits reuse one effect parented to the bar.
                        if (!PathologicalGames.PoolManager.Pools[PoolName].IsSpawned(snowEffect)) {
                            snowEffect = PathologicalGames.PoolManager.Pools[PoolName].Spawn("SnowEffect");
                            snowEffect.transform.parent = instance.bar.transform;
                            snowEffect.transform.localPosition = new Vector3(0.004f, 0.064f, 0.9f);
                        }
                        Invoke("Slow", 2);
                        attackKeyBoard.GetComponent<KeyBoardControl>().KnockBack(0.15f);
                    }

                    DefEvasion(0, "Defense", "Shield");

                    // Shield hits do not spawn positive keyboards. Other surviving negative hits
                    // do.
                    if (!type.ToString().Contains( "Shield" ) ) {
                        PositiveKeyBoardMake("nagative");
                    }
                }

                // Every hit that lands on a keyboard raises the combo, including hits on negative
                // and boss keyboards.
                ComboPlus();
            }
            else
            {
                // With no keyboards on the field, a tap during fever is a normal attack. Any other
                // empty tap counts as a bad hit and may cost the combo.
                if ( FireBreathEvent.FeverTime ) {
                    Action( KeyBoardManager.Type.Normal );
                    return;
                }
                if ( FireBreathEvent.Ing ) {
                    Action( KeyBoardManager.Type.NagativeBad );
                    return;
                }
                
                Action(KeyBoardManager.Type.NagativeBad);
            }
        }
    }

    public void OnSkill() {
        if (touchEnable) {
            // The skill needs a combo of at least 5, no fire breath and no silence. At 10 or more
            // it becomes the power skill.
            if ( UserData.EncToDecInt( combo ) > 4 && !FireBreathEvent.Ing && !UserData.EnctoDecBool( silent ) ) {

                if (UserData.EncToDecInt(combo) > 9) {
                    powerSkill = Common.True;
                }

                // Closes input, stops and pauses every generator, then plays the skill and resets
                // the bar. Other code must reopen input.
                touchEnable = false;
                KeyBoardManager.stop = true;
                KeyBoardPause();
                character.Skill1();
                bar.Reset();
            } else if ( !UserData.EnctoDecBool( silent ) ) {
                OnAttackButton();
            }
        }
    }

    public void OnAuto() {
        // Auto cannot be used before it is bought. The toggle is forced back off so it matches
        // UserData.Auto.
        if (UserData.InAppAuto == false) {
            Common.PopupCreate("Popup_InAppAuto"  );
            tg_auto.value = false;

            return;
        }
        UserData.Auto = !UserData.Auto;
        GameObject MessagePop = Common.PopupCreate( "Popup_Message" );
        MessagePop.GetComponent<MessagePopup>().Init(UserData.Auto ? "autoonpopup" : "autooffpopup", true);
    }

    public void OnOption()
    {
        Common.PopupCreate("Popup_GameOption");
    }

    public void OnSkip()
    {
        TalkComplete();
    }

    public void OnTalk() {
        TalkControl talkControl = ui_talk.GetComponent<TalkControl>();
        SoundManager.PlaySFX( "Button" );
        // The tap on the last line ends the dialogue instead of advancing past the end of the
        // list.
        if ( talk.Count == talkCount + 1 ) {
            TalkComplete();
            return;
        }

        ++talkCount;
        //보스전이면
        if ( talkSituation != GameEnum.Talk.Start &&  talkSituation != GameEnum.Talk.End) {
            if (instance.monster.endingEffect) {
                Destroy(instance.monster.endingEffect);
            }
            // In boss dialogues the speaker alternates. Even talkCount shows the character's name,
            // odd talkCount the boss's. For example, lines A&B&C show A and C under the character
            // and B under the boss.
            bool isName = talkCount % 2 == 0;
            talkControl.t_name.enabled = isName;
            talkControl.t_bossname.enabled = !isName;

            if ( talkSituation == GameEnum.Talk.JinBossNotFight ) {
                // In the JinBossNotFight dialogue, the second line has the boss strike the
                // character. The last line plays the character's death, and a black hole appears
                // one second later.
                if ( talkCount == 1 ) {
                    instance.monster.spine.timeScale = 1f;
                    instance.monster.spine.AnimationName = "Attack_1";
                    instance.monster.spine.state.AddAnimation( 0, "Wait", true, 0 );
                    Vector3 pos = instance.character.gameObject.transform.position;
                    PathologicalGames.PoolManager.Pools[PoolName].Spawn( MonsterData.ouch, new Vector3( pos.x, pos.y + 0.1f, -1 ) + UnityEngine.Random.insideUnitSphere * 0.12f, Quaternion.identity );
                }
                else if ( talk.Count - 1 == talkCount ) {
                    instance.character.spine.loop = false;
                    instance.character.spine.timeScale = 1f;
                    instance.character.spine.AnimationName = "Death";

                    PathologicalGames.PoolManager.Pools[PoolName].Spawn( "Die1", 2f );
                    Invoke( "BlackHoleAnimation", 1f );
                }
            }
        }

        talkControl.t_talk.text = talk[talkCount];
    }

    private void BlackHoleAnimation() {
        Instantiate( Resources.Load<GameObject>( "BlackHole" ) );
    }

    public void Talk(int chapter = ( - 10 ) ) {

        try {
            // Spine events stay unsubscribed during the dialogue, so animations played here fire
            // no combat callbacks. TalkComplete subscribes them again, and the empty catch covers
            // a character or monster that is not ready.
            instance.character.spine.state.Event -= instance.character.Event;
            instance.monster.spine.state.Event -= instance.monster.Event;
        }
        catch { }
        ui_talk.gameObject.SetActive(true);
        talkCount = 0;
        talk.Clear();
        // The default -10 means the current chapter, limited to 11. For example, chapter 14 uses
        // 11.
        if (chapter == ( - 10 ) )
        {
            chapter = SelectChapter;
            chapter = (chapter > 10) ? 11 : chapter;
        }
        
        TalkControl talkControl = ui_talk.GetComponent<TalkControl>();
        if (raidData == null) {
            // Builds the key from character, situation and chapter. For example, character 2 in
            // Boss on chapter 5 gives "char2Bossment5". Character 15 uses the same key plus "J".
            talkControl.t_talk.text = Localization.Get("char" + UserData.SelectCharacter + talkSituation + "ment" + chapter);
            if (UserData.SelectCharacter == 15 ) {
                talkControl.t_talk.text = Localization.Get("char" + UserData.SelectCharacter + talkSituation + "ment" + chapter + "J" );
            }
        } else {
            // Raid dialogue keys depend only on the situation and the raid number.
            talkControl.t_talk.text = Localization.Get( talkSituation + "ment" + RaidMapControl.SelectRaid );
        }
        // '&' separates the lines. A text with no '&' is a single line, so the first tap ends the
        // dialogue.
        string[] lines = talkControl.t_talk.text.Split('&');
        
        foreach (string line in lines) {
            talk.Add(line);
        }
        talkControl.t_talk.text = talk[instance.talkCount];
        if (UserData.SelectCharacter == 15) {
            talkControl.t_name.text = Localization.Get( "charname" + UserData.SelectCharacter + "J" );
        }
        else {
            talkControl.t_name.text = Localization.Get( "charname" + UserData.SelectCharacter );
        }
        talkControl.t_name.enabled = true;
        talkControl.t_bossname.text = Localization.Get( "bossname" + MonsterData.Model );
        talkControl.t_bossname.enabled = false;
        // The game UI is turned on while the dialogue plays, and the skill effects are then forced
        // off.
        GameUIOnOff( true );
        for (int i = 0; i < skilleff.Length; i++) {
            skilleff[i].gameObject.SetActive(false);
        }
    }

    void TalkComplete() {
        // After the Ending dialogue only the ending popup opens. Events are not subscribed again
        // and the talk panel stays open.
        if (talkSituation == GameEnum.Talk.Ending) {
            Common.PopupCreate( "Popup_Ending");
        }
        else {
            instance.character.spine.state.Event += instance.character.Event;
            instance.monster.spine.state.Event += instance.monster.Event;
            if ( talkSituation == GameEnum.Talk.Start ) {
                // An intro dialogue leads into Init with first as true, which picks the round
                // setup from the stage type.
                instance.Init(true);
            }
            else if ( talkSituation == GameEnum.Talk.End ) {
                if (MainManager.situ == HelpPopup.Situation.AbyssClear ) {
                    Application.LoadLevel( "Main" );
                }
                else {
                    Common.PopupCreate("Popup_ChapterClear");
                }
            } else if ( talkSituation == GameEnum.Talk.Boss || talkSituation == GameEnum.Talk.JinBossFight ) {
                // Boss dialogues start keyboards directly. first is true only on stage 1.
                StartCoroutine(KeyboardSetting(Stage == 1));
            } else if (talkSituation == GameEnum.Talk.RaidStart) {
                StartCoroutine( KeyboardSetting( Stage == 1 ) );
                raidData.gameObject.AddComponent<FireBreathEvent>().Init();
            } else if (talkSituation == GameEnum.Talk.RaidEnd) {
                Application.LoadLevel( "Main" );
            } else if (talkSituation == GameEnum.Talk.JinBossNotFight) {
                // Returns before the talk panel closes, so it stays on screen while the black hole
                // plays.
                return;
            }
            ui_talk.gameObject.SetActive(false);
            GameUIOnOff( true );
        }
    }
    public static void Action( KeyBoardManager.Type type = KeyBoardManager.Type.NagativeBad ) {
        // Normal and Good hits attack with the character's own sound. Types that are neither these
        // nor boss or negative, such as FireBreath, do nothing here.
        if(type == KeyBoardManager.Type.Normal) {
            SoundManager.PlaySFX("Attack"+UserData.SelectCharacter);
            instance.character.Attack();
        } else if(type == KeyBoardManager.Type.Good) {
            SoundManager.PlaySFX("Critical"+UserData.SelectCharacter);
            instance.character.AttackCritical();
        } else if (type.ToString().Contains("Boss") || type.ToString().Contains("Nagative")) {
            // Rolls 0 to 99999 and scales it by 0.001 to a value from 0 to 99.999, compared
            // against the evasion percentage. For example, with GetEvs 15, a roll of 14.999 evades
            // and 15.0 takes the hit and resets the combo.
            float randNum = KeyBoardControl.dice.Next(0, 100000);
            randNum *= 0.001f;
            if (randNum >= UserData.GetEvs()) {
                instance.monster.Attack(type.ToString().Contains("Boss"), false);
                ComboReset();
            }
            else {
                instance.DefEvasion(-1, "Evasion", "Miss");
            }
        }
    }

    IEnumerator PositiveKeyBoardMake() {
        while (true) {
            // Below 4 positive keyboards the timer is 5 s, otherwise 10 s. A spawn happens only
            // while fewer than 7 exist.
            if (KeyBoardManager.totalPositiveCount < 4) {
                positiveKeyBoardRegenTime = 5f;
            }
            else {
                positiveKeyBoardRegenTime = 10f;
            }
            yield return new WaitForSeconds(positiveKeyBoardRegenTime);
            if (KeyBoardManager.totalPositiveCount < 7) {
                PositiveKeyBoardTypeDicision();
            }
            yield return null;
        }
    }

    public void PositiveKeyBoardMake(string type, bool start = false) {
        if (!start) {
            if (type == "positive") {
                // The random bound is drawn again on every loop test, so the count is not one
                // uniform draw. Range(1,4) always allows the first pass. Range(0,2) may allow
                // none.
                if (KeyBoardManager.totalPositiveCount < 3) {
                    for (int i = 0; i < UnityEngine.Random.Range(1, 4); i++) {
                        PositiveKeyBoardTypeDicision();
                    }
                } else {
                    for (int i = 0; i < UnityEngine.Random.Range(0, 2); i++) {
                        PositiveKeyBoardTypeDicision();
                    }
                }
            } else if (type == "nagative") {
                // On negative hits, fewer than 3 positives adds one or more. 3 or 4 adds exactly
                // one, because Range(1,2) is always 1. 5 or more adds none.
                if (KeyBoardManager.totalPositiveCount < 3) {
                    for (int i = 0; i < UnityEngine.Random.Range(1, 3); i++) {
                        PositiveKeyBoardTypeDicision();
                    }
                }
                else if (KeyBoardManager.totalPositiveCount < 5) {
                    for (int i = 0; i < UnityEngine.Random.Range(1, 2); i++) {
                        PositiveKeyBoardTypeDicision();
                    }
                }
            }
        } else {
            // The opening of a first round always adds four positive keyboards.
            for (int i = 0; i < 4; i++) {
                PositiveKeyBoardTypeDicision();
            }
        }
    }

    private void PositiveKeyBoardTypeDicision() {
        // Nothing is spawned or counted during a fire breath.
        if (FireBreathEvent.Ing) {
            return;
        }
        Transform keyBoard = KeyBoardSpawn();
        // The counter is raised before Init, so its new value becomes the keyboard's id.
        KeyBoardManager.totalPositiveCount++;
        // Uses the same 0 to 99.999 roll as Action. A roll below GetCri makes a Good (critical)
        // keyboard, otherwise a Normal one.
        float randNum = KeyBoardControl.dice.Next(0, 100000);
        randNum *= 0.001f;
        if (randNum < UserData.GetCri()) {
            keyBoard.GetComponent<KeyBoardControl>().Init(KeyBoardManager.Type.Good, KeyBoardManager.totalPositiveCount);
        } else {
            keyBoard.GetComponent<KeyBoardControl>().Init(KeyBoardManager.Type.Normal, KeyBoardManager.totalPositiveCount);
        }
    }
    IEnumerator BadKeyBoardMake() {
        // Bad keyboards come at a fixed interval. The other normal spawners add up to one second
        // of jitter through Interval.
        float regenTime = UserData.EncToDecFloat(MonsterData.badRegenTime);
        while (true) {
            KeyBoardSpawnInit(ref KeyBoardManager.totalBadCount, KeyBoardManager.Type.NagativeBad);
            yield return new WaitForSeconds(regenTime);
        }
    }
    IEnumerator FastKeyBoardMake() {
        float regenTime = UserData.EncToDecFloat(MonsterData.fastRegenTime);
        while (true) {
            KeyBoardSpawnInit(ref KeyBoardManager.totalFastCount, KeyBoardManager.Type.NagativeFast);
            yield return new WaitForSeconds(Interval(regenTime));
        }
    }

    IEnumerator BoomKeyBoardMake() {
        float regenTime = UserData.EncToDecFloat(MonsterData.boomRegenTime);
        while (true) {
            KeyBoardSpawnInit(ref KeyBoardManager.totalBoomCount, KeyBoardManager.Type.NagativeBoom);
            yield return new WaitForSeconds(Interval(regenTime));
        }
    }
    IEnumerator ShieldKeyBoardMake() {
        float regenTime = UserData.EncToDecFloat(MonsterData.shieldRegenTime);
        while (true) {
            KeyBoardSpawnInit(ref KeyBoardManager.totalShieldCount, KeyBoardManager.Type.NagativeShield);
            yield return new WaitForSeconds(Interval(regenTime));
        }
    }
    IEnumerator FastShieldKeyBoardMake() {
        float regenTime = UserData.EncToDecFloat(MonsterData.fastshieldRegenTime);
        while (true) {
            KeyBoardSpawnInit(ref KeyBoardManager.totalFastShieldCount, KeyBoardManager.Type.NagativeFastShield);
            yield return new WaitForSeconds(Interval(regenTime));
        }
    }
    IEnumerator HoleKeyBoardMake() {
        float regenTime = UserData.EncToDecFloat(MonsterData.holeRegenTime);
        while (true) {
            KeyBoardSpawnInit(ref KeyBoardManager.totalHoleCount, KeyBoardManager.Type.NagativeHole);
            yield return new WaitForSeconds(Interval(regenTime));

        }
    }
    IEnumerator ScrapKeyBoardMake() {
        float regenTime = UserData.EncToDecFloat(MonsterData.scrapRegenTime);
        while (true) {
            KeyBoardSpawnInit(ref KeyBoardManager.totalScrapCount, KeyBoardManager.Type.NagativeScrap);
            yield return new WaitForSeconds(Interval(regenTime));
        }
    }
    IEnumerator FireKeyBoardMake() {
        float regenTime = UserData.EncToDecFloat(MonsterData.fireRegenTime);
        while (true) {
            KeyBoardSpawnInit(ref KeyBoardManager.totalFireCount, KeyBoardManager.Type.NagativeFire);
            yield return new WaitForSeconds(Interval(regenTime));
        }
    }
    /// <summary>
    /// Spawns NagativeScrap keyboards on the scrap timer, like ScrapKeyBoardMake. Fire2KeyBoardMake
    /// below does the same.
    /// </summary>
    IEnumerator Fire1KeyBoardMake() {
        float regenTime = UserData.EncToDecFloat(MonsterData.scrapRegenTime);
        while (true) {
            KeyBoardSpawnInit(ref KeyBoardManager.totalScrapCount, KeyBoardManager.Type.NagativeScrap);
            yield return new WaitForSeconds(Interval(regenTime));
        }
    }
    IEnumerator Fire2KeyBoardMake() {
        float regenTime = UserData.EncToDecFloat(MonsterData.scrapRegenTime);
        while (true) {
            KeyBoardSpawnInit(ref KeyBoardManager.totalScrapCount, KeyBoardManager.Type.NagativeScrap);
            yield return new WaitForSeconds(Interval(regenTime));
        }
    }
    IEnumerator HardShieldKeyBoardMake() {
        float regenTime = 1;
        // Waits the bossDelay set before this coroutine started, then checks every second (plus a
        // frame). A new keyboard appears only while the counter is below 1, so one exists at a
        // time. The boss spawners below work the same way.
        yield return new WaitForSeconds(bossDelay);
        while (true) {
            yield return new WaitForSeconds(regenTime);
            if (KeyBoardManager.totalHardShieldCount < 1) {
                KeyBoardSpawnInit(ref KeyBoardManager.totalHardShieldCount, KeyBoardManager.Type.NagativeBossHardShield);
            }
            yield return null;
        }
    }
    IEnumerator VeryHardShieldKeyBoardMake() {
        float regenTime = 1f;
        yield return new WaitForSeconds(bossDelay);
        while (true) {
            yield return new WaitForSeconds(regenTime);
            if (KeyBoardManager.totalVeryHardShieldCount < 1) {
                KeyBoardSpawnInit(ref KeyBoardManager.totalVeryHardShieldCount, KeyBoardManager.Type.NagativeBossVeryHardShield);
            }
            yield return null;
        }
    }
    IEnumerator BarTeleportKeyBoardMake() {
        float regenTime = 1f;
        yield return new WaitForSeconds(bossDelay);
        while (true) {
            yield return new WaitForSeconds(regenTime);
            if (KeyBoardManager.totalBarTeleportCount < 1) {
                KeyBoardSpawnInit(ref KeyBoardManager.totalBarTeleportCount, KeyBoardManager.Type.NagativeBossBarTeleport);
            }
            yield return null;
        }
    }
    IEnumerator TwoFaceKeyBoardMake() {
        float regenTime = 1f;
        yield return new WaitForSeconds(bossDelay);
        while (true) {
            yield return new WaitForSeconds(regenTime);
            if (KeyBoardManager.totalTwoFaceCount < 1) {
                KeyBoardSpawnInit(ref KeyBoardManager.totalTwoFaceCount, KeyBoardManager.Type.NagativeBossTwoFace);
            }
            yield return null;
        }
    }
    IEnumerator ArrangeKeyBoardMake() {
        float regenTime = 1f;
        yield return new WaitForSeconds(bossDelay);
        while (true) {
            yield return new WaitForSeconds(regenTime);
            if (KeyBoardManager.totalArrangeCount < 1) {
                KeyBoardSpawnInit(ref KeyBoardManager.totalArrangeCount, KeyBoardManager.Type.NagativeBossArrange);
            }
            yield return null;
        }
    }
    IEnumerator SilentKeyBoardMake() {
        float regenTime = 1f;
        yield return new WaitForSeconds(bossDelay);
        while (true) {
            yield return new WaitForSeconds(regenTime);
            if (KeyBoardManager.totalSilentCount < 1) {
                KeyBoardSpawnInit(ref KeyBoardManager.totalSilentCount, KeyBoardManager.Type.NagativeBossSilent);
            }
            yield return null;
        }
    }
    IEnumerator VeryBoomKeyBoardMake() {
        float regenTime = 1f;
        yield return new WaitForSeconds(bossDelay);
        while (true) {
            yield return new WaitForSeconds(regenTime);
            if (KeyBoardManager.totalVeryBoomCount < 1) {
                KeyBoardSpawnInit(ref KeyBoardManager.totalVeryBoomCount, KeyBoardManager.Type.NagativeBossVeryBoom);
            }
            yield return null;
        }
    }
    IEnumerator SlowKeyBoardMake() {
        float regenTime = 1f;
        yield return new WaitForSeconds(bossDelay);
        while (true) {
            yield return new WaitForSeconds(regenTime);
            if (KeyBoardManager.totalSlowCount < 1) {
                KeyBoardSpawnInit(ref KeyBoardManager.totalSlowCount, KeyBoardManager.Type.NagativeBossSlow);
            }
            yield return null;
        }
    }
    /// <summary>
    /// The counter is passed by ref, so the shared static total is raised and its new value becomes
    /// the id. During a fire breath it returns null without spawning or counting.
    /// </summary>
    public Transform KeyBoardSpawnInit(ref int keyBoardCount, KeyBoardManager.Type type) {
        if (FireBreathEvent.Ing) {
            return null;
        }

        Transform keyBoard = KeyBoardSpawn();
        keyBoardCount++;
        keyBoard.GetComponent<KeyBoardControl>().Init(type, keyBoardCount);
        return keyBoard;
    }

    Transform KeyBoardSpawn() {
        Transform keyBoard = PathologicalGames.PoolManager.Pools[PoolName].Spawn("KeyBoard");
        // Parenting under keyBoards lets GameUIOnOff hide every spawned keyboard at once.
        keyBoard.transform.parent = keyBoards;
        return keyBoard;
    }

    float Interval(float regenTime) {
        // Adds up to one second of jitter. For example, regenTime 2 gives a wait from 2 to 3 s.
        return UnityEngine.Random.Range(regenTime, regenTime + 1);
    }
    
    public static void ComboPlus() {
        combo = UserData.EncPlus( combo , 1 );
        comboSpeed = UserData.EncPlus( comboSpeed, 1 );
        // Each hit also raises bar speed. For example, comboSpeed 4 gives 0.6 + 4 × 0.05 = 0.8.
        speed = BasicSpeed();

        ComboRefresh();
    }
    public static void ComboReset() {
        combo = Lock.Encrypt( "0" );
        comboSpeed = Lock.Encrypt( "0" );
        speed = BasicSpeed();
        ComboRefresh();
    }
    public static float BasicSpeed() {
        // Grows without a cap: comboSpeed 0 gives 0.6, and 10 gives 1.1.
        return 0.6f + UserData.EncToDecInt( comboSpeed ) * 0.05f;
    }
    
    public static void ComboRefresh() {
        //게이지

        string gageIcon = "Gage_Skill" ;
        int combo = UserData.EncToDecInt( GameManager.combo );
        GameObject bt_skill = instance.bt_skill;
        ParticleSystem[] skilleff = instance.skilleff;
        GameObject[] weaponEffect = instance.character.weaponEffect;
        instance.t_combo.text = combo + " Combo";
        // The slider fills over every 5 combo. The gauge index is combo / 5 in integer division.
        instance.sp_comboGage.value =  combo / 5f;
        int comboGageIndex = combo / 5;
        UISprite sp_gage = Common.Find( bt_skill, "SP_Gage" ).GetComponent<UISprite>();
        UISprite sp_icon = Common.Find( bt_skill, "Sprite" ).GetComponent<UISprite>();
        // Index 0 (combo 0 to 4) turns everything off. Combo 12 gives index 2: effect 0 off,
        // effect 1 on, sprite Gage_Skill1. Combo 23 gives index 4: effect 1 off, effect 2 on,
        // Gage_Skill2 with Icon_Skill2. Index 3 is treated as 2.
        if ( comboGageIndex >= 1 ) {

            if ( comboGageIndex >= 4 ) {
                skilleff[1].gameObject.SetActive( false );
                if ( weaponEffect[1] ) {
                    weaponEffect[1].SetActive(false);
                }
                sp_gage.spriteName = gageIcon + "2";
                sp_icon.spriteName = "Icon_Skill2";
            }
            else if ( comboGageIndex >= 2 ) {
                skilleff[0].gameObject.SetActive( false );
                if ( weaponEffect[0] ) {
                    weaponEffect[0].SetActive(false);
                }
                sp_gage.spriteName = gageIcon + "1";
                comboGageIndex = 2;
            }
            else if (comboGageIndex >= 1) {
                sp_gage.spriteName = gageIcon;
                sp_icon.spriteName = "Icon_Skill";
            }

            // The effect index is limited to 3 and moved to a 0 base, so levels 1, 2 and 4+ light
            // effects 0, 1 and 2.
            skilleff[( comboGageIndex <= 3 ? comboGageIndex : 3 ) - 1].gameObject.SetActive(true);
            if (weaponEffect[(comboGageIndex > 3 ? 3 : comboGageIndex) - 1]) {
                weaponEffect[(comboGageIndex > 3 ? 3 : comboGageIndex) - 1].SetActive(true);
            }
        }
        else {
            for ( int i = 0; i < skilleff.Length; i++ ) {
                skilleff[i].gameObject.SetActive(false);
                if ( weaponEffect[i] ) {
                    weaponEffect[i].SetActive(false);
                }
            }
            sp_gage.spriteName = gageIcon;
        }

        // Silence overrides the icon chosen above. Without it, only index 4 or more shows
        // Icon_Skill2.
        if (UserData.EnctoDecBool(silent) ) {
            sp_icon.spriteName = "Icon_Silent";
        } else {
            sp_icon.spriteName = comboGageIndex >= 4 ? "Icon_Skill2" : "Icon_Skill";
        }
    }

    public static void BarSpeedReset() {
        comboSpeed = Lock.Encrypt( "0" );
        speed = BasicSpeed();
    }

    IEnumerator EffectPooling() {
        // The pool has to be destroyed and a frame allowed to pass before a pool with the same
        // name is created again.
        if ( PathologicalGames.PoolManager.Pools.ContainsKey( CharPoolName ) ) {
            PathologicalGames.PoolManager.Pools.Destroy( CharPoolName ); 
        }

        yield return null;
        PathologicalGames.PoolManager.Pools.Create( CharPoolName );

        // Preloads three of each attack effect and one of each skill effect for the selected
        // character.
        EffectPooling( "Atk1", 3 );
        EffectPooling( "Atk2", 3 );
        EffectPooling( "Atk3", 3 );
        EffectPooling( "Skill0", 1 );
        EffectPooling( "Skill1", 1 );
        EffectPooling( "Skill2", 1 );
        EffectPooling( "Skill3", 1 );
        EffectPooling( "Skill4", 1 );
        EffectPooling( "Skill5", 1 );
    }
    private void EffectPooling( string effectName, int amount ) {
        string charNum = "Char" + UserData.SelectCharacter;
        try {
            // The path uses the character index, for example "Effects/_eff/Char3/Atk1". A prefab
            // that is missing makes this throw, and the empty catch skips just that effect.
            UnityEngine.Transform effect = Resources.Load<GameObject>( "Effects/_eff/" + charNum + "/" + effectName ).transform;

            PathologicalGames.PrefabPool pool = new PathologicalGames.PrefabPool( effect );
            pool.preloadAmount = amount;

            PathologicalGames.PoolManager.Pools[CharPoolName].CreatePrefabPool( pool );
        }
        catch { }
    }

    /// <summary>
    /// Creates all ten generators unstarted, so NormalKeyboardSetting can start them one by one in
    /// shuffled order.
    /// </summary>
    void KeyBoardMakeTaskSetting() {
        KeyBoardMakeTask[0] = new Task(BadKeyBoardMake(), false);
        KeyBoardMakeTask[1] = new Task(BoomKeyBoardMake(), false);
        KeyBoardMakeTask[2] = new Task(FastKeyBoardMake(), false);
        KeyBoardMakeTask[3] = new Task(ShieldKeyBoardMake(), false);
        KeyBoardMakeTask[4] = new Task(ScrapKeyBoardMake(), false);
        KeyBoardMakeTask[5] = new Task(HoleKeyBoardMake(), false);
        KeyBoardMakeTask[6] = new Task(FastShieldKeyBoardMake(), false);
        KeyBoardMakeTask[7] = new Task(FireKeyBoardMake(), false);
        KeyBoardMakeTask[8] = new Task(Fire1KeyBoardMake(), false);
        KeyBoardMakeTask[9] = new Task(Fire2KeyBoardMake(), false);
    }

    public void StopAllCoroutine()
    {
        // Stops the generator tasks before stopping this component's own coroutines.
        KeyBoardStop();
        StopAllCoroutines();
    }

    public void KeyBoardPause() {
        // Touches every slot and the positive task, so KeyboardSetting must have filled them
        // first. The same holds for KeyBoardStop and KeyBoardUnPause.
        foreach (Task task in KeyBoardMakeTask) {
            task.Pause();
        }
        PositiveKeyBoardMakeTask.Pause();
    }
    public void KeyBoardStop() {
        for (int i = 0; i < KeyBoardMakeTask.Length; i ++) {
            KeyBoardMakeTask[i].Stop();
        }
        PositiveKeyBoardMakeTask.Stop();
    }

    public void KeyBoardUnPause() {
        foreach (Task task in KeyBoardMakeTask) {
            task.Unpause();
        }
        PositiveKeyBoardMakeTask.Unpause();
    }

    void OnDestroy() {
        googleAnalytics.StopSession();
    }

    public void StatAnimation(Transform pos, int original, int plus) {
        Transform sp_icon = pos.transform.FindChild("SP_Icon");
        sp_light.GetComponent<UISprite>().enabled = true;
        // Puts the light on the SP_Icon child of pos, or on the one under pos's parent when pos
        // has none.
        sp_light.position = sp_icon ? sp_icon.transform.position : pos.parent.FindChild( "SP_Icon" ).transform.position;
        if ( sp_icon ) {
            // Pulses the icon between scale 1 and 1.5 with no end. The tween is tagged "ST" so the
            // rotation's OnComplete can kill it.
            DOTween.To( () => Vector3.one, delegate ( Vector3 pNewValue ) {
                sp_icon.transform.localScale = pNewValue;
            }, Vector3.one * 1.5f, 0.5f ).SetEase( Ease.Linear ).SetLoops( -1, LoopType.Yoyo ).SetId("ST").Play();
        }
        else {
            DOTween.To( () => Vector3.one, delegate ( Vector3 pNewValue ) {
                character.pb_hp.transform.FindChild("SP_Icon").transform.localScale = pNewValue;
            }, Vector3.one * 1.5f, 0.5f ).SetEase( Ease.Linear ).SetLoops( -1, LoopType.Yoyo ).SetId( "ST" ).Play();
        }
        // Turns the light 180 degrees in one second, twice with incremental loops, a full turn
        // over 2 s. It then ends the pulse and hides the light.
        DOTween.To( () => Quaternion.Euler(Vector3.zero), delegate ( Quaternion pNewValue ) {
            sp_light.transform.rotation = pNewValue;
        }, new Vector3( 0, 0, 180 ), 1 ).OnComplete( delegate () {
            DOTween.Kill( "ST", false );
            sp_light.GetComponent<UISprite>().enabled = false; 
        }).SetEase( Ease.Linear ).SetLoops( 2, LoopType.Incremental ).Play();

        // Runs character.Init after 2 s, the length of the light rotation.
        Invoke( "DelayInit", 2f );
    }

    void DelayInit() {
        character.Init();
    }

    public void GameUIOnOff(bool on) {
        //콤보 앤 게이지 초기화
        for (int i = 0; i < skilleff.Length; i++) {
            skilleff[i].gameObject.SetActive(false);
        }

        if (on) {
            ComboRefresh();
        }
        ui_game.enabled = on;
        pl_bottom.SetActive(on);
        keyBoards.gameObject.SetActive(on);
        barBackGound.SetActive(on);
        bar.gameObject.SetActive(on);
    }
    /// <summary>
    /// Sorts keyboards in ascending order of their type's enum value. OnAttack reverses the result
    /// to hit the highest type first.
    /// </summary>
    public class KeyBoardTypeComparer : IComparer<GameObject>
    {
        public int Compare(GameObject x, GameObject y)
        {
            return x.GetComponent<KeyBoardControl>().type.CompareTo(y.GetComponent<KeyBoardControl>().type);
        }
    }

    private void HunterPassiveSkill() {
        // A roll below 2000 out of 0 to 9999 is a 20% chance. Then the first negative-tagged
        // keyboard whose name lacks "Boss" disappears.
        int roll = UnityEngine.Random.Range(0, 10000);
        if (roll < 2000) {
            GameObject[] keyboards = GameObject.FindGameObjectsWithTag("NagativeKeyBoard");
            for (int i = 0; i < keyboards.Length; i++) {
                if (!keyboards[i].name.Contains("Boss")) {
                    keyboards[i].GetComponent<KeyBoardControl>().Disapeear(true);
                    break;
                }
            }
        }
    }
}
