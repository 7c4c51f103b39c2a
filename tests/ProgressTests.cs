/*
 * Plays the jobs after a fight through the example's commands and checks what the screens, the
 * save values and the log show. Every test starts from the local Boot, which clears the menu and
 * store statics, boots through Play.Boot and sets the chapter reached. From there it either taps
 * its way through with Play.Chapter, Play.Do and Play.Tap, or it sets an encrypted value straight
 * on a live object. BeforeBoss and Die bring a game to a boss talk or a game over, and the tests
 * take it on from there. Nothing here runs frames except the "wait" commands, Host.Wait and
 * Play.Tap, so a popup's check only holds after the wait before it.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs after a fight, played through the example's scenes: game over and continue, the option
/// popup, chapter clear, boss talks, the Jin boss, the abyss and deep abyss, the ending; then the
/// rules they rest on (the once-only continue, the chapter cap, the artifact count).
/// </summary>
public class ProgressTests {

    /// <summary>
    /// Each path ends in a slash, so a child's name can be added to it; the popups open as clones
    /// under UI_Popup, which is also the form Open looks for.
    /// </summary>
    const string Over = "UI_Popup/Popup_GameOver(Clone)/", Option = "UI_Popup/Popup_GameOption(Clone)/";

    static GameObject Find(string path) { return GameObject.Find(path); }
    /// <summary>
    /// When nothing is at the path, the call on the null Find result throws, so the test fails with
    /// an exception and not with an assertion.
    /// </summary>
    static string Text(string path) { return Find(path).GetComponent<UILabel>().text; }
    static bool Open(string popup) { return Find("UI_Popup/" + popup + "(Clone)") != null; }
    /// <summary>
    /// Returns what the "show" command prints, a line per label such as "T_UserHp: 1 / 1100", which
    /// the tests search with Contains.
    /// </summary>
    static string Show() { return Play.Do("show"); }

    // What these jobs read outside UserData starts afresh (Play.Boot resets UserData's). The hero is
    // at the top level, so no stat pick interrupts.
    static void Boot(int chapter = 1) {
        // These statics live outside UserData, so the reset of UserData's fields in Play.Boot does
        // not reach them; a popup or store state left by the last test would otherwise carry over.
        MainManager.situ = HelpPopup.Situation.None;
        MainManager.ButtonSwitch = true;
        PopupController.popups.Clear();
        AndroidInAppPurchaseManager.TestReset();
        Play.Boot();
        UserData.TutoClear = true;
        UserData.UserChapter = chapter;
        // Stats are kept encrypted, so the value goes through Lock.Encrypt, as every HP and stat
        // set in these tests does.
        UserData.charInfo[0].exp = Lock.Encrypt("7865858");
        // This is UnityEngine.Random, through the using of UnityEngine, so the seed fixes the
        // engine's rolls from here on.
        Random.seed = 1;
    }

    // On the stage before the chapter's boss: its clear runs on to the boss's talk. From chapter 11
    // the clear may drop a power stone, whose popup waits for the player's tap.
    static void BeforeBoss(int chapter, int userChapter) {
        Boot(userChapter);
        Play.Chapter(chapter);
        Play.Do("wait 1.6", "send GameManager OnSkip", "wait 0.1");
        // The StageType row is chapter - 1 because chapters count from 1, and Length - 2 is the
        // row's second-to-last entry; for chapter 4 this is row 3.
        GameManager.instance.Stage = GameManager.StageType[chapter - 1].Length - 2;
        Kill();
        // The loop is bounded by 15 s of game time, so a talk that never shows ends it without
        // hanging the test. It stops as soon as the talk is up. Any treasure popup is closed on
        // the way, or its wait for a tap would hold the talk back.
        for (float t = 0; t < 15 && !GameManager.instance.ui_talk.gameObject.activeSelf; t += Host.Frame) {
            if (Open("Popup_Treasure"))
                Play.Do("send UI_Popup/Popup_Treasure(Clone)/BT_Back OnClick");
            Host.Wait(Host.Frame);
        }
    }

    /// <summary>
    /// The monster is left one HP, and Tap(good: true) waits for a piece no higher than Good under
    /// the bar before it taps, so this one hit ends the stage.
    /// </summary>
    static void Kill() {
        Play.LastHp();
        Play.Tap(good: true);
    }

    // The next hit kills the hero: a tap on nothing lets the monster hit, and the game over comes a
    // second (of the halved time) later.
    static void Die() {
        GameManager.instance.character.currentHp = Lock.Encrypt("1");
        // Only once every piece has left the lane does the tap below hit nothing.
        while (KeyBoardManager.keyBoards.Count > 0)
            Host.Wait(Host.Frame);
        Play.Do("send GameManager OnAttackButton");
        // The death shows at once, but the popup must not; the wait of 2.1 s leaves a margin past
        // the delay, after which the popup must be open.
        Assert.Equal("Death", GameManager.instance.character.spine.AnimationName);
        Assert.False(Open("Popup_GameOver"));
        Play.Do("wait 2.1");
        Assert.True(Open("Popup_GameOver"));
    }

    // ---- jobs ----

    [Fact]
    public void AtZeroHpTheGameOverContinuesOnceForGoldThenOffersAPurchaseTheStoreLeavesUnpaid() {
        Boot();
        Play.Chapter(1);
        Play.Do("wait 1.6", "send GameManager OnSkip", "wait 0.1");
        // The first death offers the continue for gold; the lane is emptied and touch is off until
        // the player picks.
        Die();
        Assert.False(GameManager.touchEnable);
        Assert.Empty(GameManager.instance.keyBoards.GetComponentsInChildren<KeyBoardControl>());
        Assert.Equal(Localization.Get("goldcontinue"), Text(Over + "AdContinue/T_AdContinue"));
        Assert.Equal(Localization.Get("goldcontinuebt"), Text(Over + "AdContinue/BT_Continue/Label"));

        // The gold drops to 399, 100 below the 499 that the free continue in the rules test
        // leaves, and the hero comes back at full HP.
        string show = Play.Do("send " + Over + "AdContinue/BT_Continue OnClick", "wait 0.5", "show");
        Assert.False(Open("Popup_GameOver"));
        Assert.Equal(399, UserData.UserGold);
        Assert.Contains("T_UserHp: 100 / 100", show);
        Assert.Contains("T_Gold: 399", show);
        Assert.True(GameManager.touchEnable);
        // After the continue the lane refills with four pieces.
        Assert.Equal(4, GameManager.instance.keyBoards.GetComponentsInChildren<KeyBoardControl>().Length);

        Die();
        // The continue is offered once a game, so the second death has no continue button at all.
        Assert.Null(Find(Over + "AdContinue/BT_Continue"));
        // The offer is drawn from the bonuses not owned and the hero pack; the player buys what is shown.
        string item = Lock.Decrypt(GameOverPopup.InAppItem);
        // Only one of the two offers is built: without the InApp node the offer is the hero pack,
        // and the label and the buy button are looked up under InAppCharacter.
        bool pack = Find(Over + "InApp") == null;
        Assert.Equal(Localization.Get("inapp" + item), Text(Over + (pack ? "InAppCharacter/T_InAppCharacter" : "InApp/T_InApp")));
        Find(Over + (pack ? "InAppCharacter/Info/BT_Buy" : "InApp/BT_Buy")).SendMessage("OnClick");
        // The pack's gold bonus waits for the next paid purchase: none of another test.
        ShopManager.bonus = Lock.Encrypt("0");
        // The loading popup opens as the purchase starts and is gone after 0.2 s. By then the
        // store has logged the purchase of the SKU for the offered item, the buttons are back on,
        // and not one bonus is owned.
        Assert.True(Open("Popup_Loading"));
        Host.Wait(0.2f);
        Assert.Contains("purchase(" + ShopManager.InAppList[item] + ")", AndroidInAppPurchaseManager.Calls);
        Assert.False(Open("Popup_Loading"));
        Assert.True(MainManager.ButtonSwitch);
        Assert.False(UserData.inapplist.ContinueBonus || UserData.inapplist.ExpBonus || UserData.inapplist.EquipBonus || UserData.inapplist.BloodStealBonus);

        // The game over's Ok works only after its delay; it returns to Main.
        Play.Do("wait 1.5", "send " + Over + "BT_Ok OnClick", "wait 0.1");
        Assert.Equal("Main", Application.loadedLevelName);
        Play.NoException();
    }

    [Fact]
    public void TheOptionPopupPausesSwitchesSoundAsksForTheLanguageAndQuits() {
        Boot();
        Play.Chapter(1);
        // Escape opens the in-game option popup and stops time; that popup has no sound toggles,
        // which only Main's popup carries.
        Play.Do("key Escape", "wait 0.1");
        Assert.Equal(0, Time.timeScale);
        Assert.Null(Find(Option + "TG_BGM"));
        Play.Do("send " + Option + "BT_Resume OnClick");
        Assert.Equal(1, Time.timeScale);
        Assert.False(Open("Popup_GameOption"));
        // The app's going to the background opens the same pause; its Quit goes to Main and sets
        // time back to 1.
        PlayerLoop.SendApplicationPause(true);
        Play.Do("wait 0.1");
        Assert.Equal(0, Time.timeScale);
        Play.Do("send " + Option + "BT_Quit OnClick", "wait 0.1");
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal(1, Time.timeScale);

        // Main's own option popup: language flags, sound toggles and the account buttons.
        const string Main = "UI_Popup/Popup_Option(Clone)/";
        Play.Do("popup Popup_Option", "wait 0.1");
        // With no language saved the English flag is the one on.
        Assert.True(Find(Main + "TG_English").GetComponent<UIToggle>().value);
        Play.Do("send " + Main + "TG_BGM OnClick", "send " + Main + "TG_SFX OnClick");
        // The sound toggles store their state as the strings "True" or "False" in PlayerPrefs.
        Assert.Equal("False", PlayerPrefs.GetString("BGM"));
        Assert.Equal("False", PlayerPrefs.GetString("SFX"));
        // A flag tap asks first through a dialog; the answer "no" puts the flags back as they
        // were.
        Play.Do("send " + Main + "TG_Korea OnClick");
        Assert.Equal(Localization.Get("languagechange"), AndroidDialog.Open.title);
        Play.Do("answer no");
        Assert.True(Find(Main + "TG_English").GetComponent<UIToggle>().value);
        Assert.False(Find(Main + "TG_Korea").GetComponent<UIToggle>().value);

        // The tutorial button opens its popup, Save fails for want of a sign-in and only logs it,
        // and Restore reports success with its loading popup closed.
        Play.Do("send " + Main + "BT_Tutorial OnClick", "send " + Main + "BT_Save OnClick", "send " + Main + "BT_Restore OnClick", "wait 0.1");
        Assert.Equal(Localization.Get("gametuto0"), Text("UI_Popup/Popup_OptionTuto(Clone)/T_Message"));
        Assert.Contains("[Log] [Cloud] save failed: not signed in", PlayerLoop.Log);
        Assert.Equal(Localization.Get("restoresuccess"), AndroidMessage.Last.message);
        Assert.False(Open("Popup_Loading"));

        // An answer "yes" reloads Main in the new language and saves it, and the sound stays off
        // as set above.
        Play.Do("send " + Main + "TG_Japan OnClick", "answer yes", "wait 0.2");
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal("Japanese", Localization.language);
        Assert.Equal("Japanese", PlayerPrefs.GetString("Language"));
        Assert.False(UserData.BGM);
        // The restart is unpaused: the next game plays its title and talk.
        Play.Chapter(1);
        Play.Do("wait 1.6");
        Assert.True(GameManager.instance.ui_talk.gameObject.activeSelf);

        // A device language with no flag: a declined change leaves every flag off, as at open.
        PlayerPrefs.SetString("Language", "French");
        // The French value set just before this boot has no flag, so after a declined change no
        // flag may turn on.
        Play.Boot(Application.persistentDataPath);
        Play.Do("popup Popup_Option", "wait 0.1", "send " + Main + "TG_Korea OnClick", "answer no");
        Assert.False(Find(Main + "TG_Korea").GetComponent<UIToggle>().value);
        Play.NoException();
    }

    [Fact]
    public void ANewChaptersBossTalksDropsItsTreasureAndTheChapterClearLeadsToTheNextChapter() {
        // Chapter 4 is also the newest chapter here, so its boss gives a treasure and its clear
        // moves the player on.
        BeforeBoss(4, 4);
        Assert.Equal(Localization.Get("bossname4"), Text("UI_Game/T_MonsterName"));
        // Talk texts hold their lines split by '&'; only the first line shows at the start.
        Assert.Equal(Localization.Get("char0Bossment4").Split('&')[0], Text("UI_Talk/T_Talk"));
        Play.Do("send GameManager OnSkip", "wait 0.5");
        Kill();
        Play.Do("wait 5");
        Assert.Contains(Localization.Get("equipitem3"), Text("UI_Popup/Popup_Treasure(Clone)/T_Head"));
        Play.Do("send UI_Popup/Popup_Treasure(Clone)/BT_Back OnClick");
        Assert.Equal(Localization.Get("char0Endment4").Split('&')[0], Text("UI_Talk/T_Talk"));
        Play.Do("send GameManager OnSkip");
        // The label is one of two texts, so the test accepts either.
        Assert.Contains(Text("UI_Popup/Popup_ChapterClear(Clone)/PB_Review/BT_Posting/Label"), new[] { Localization.Get("share"), Localization.Get("goreview") });
        Play.Do("send UI_Popup/Popup_ChapterClear(Clone)/BT_Chapter OnClick", "wait 0.1");
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.True(Open("Popup_Map"));
        // Both the chapter reached and the chapter picked on the map advance to 5.
        Assert.Equal(5, UserData.UserChapter);
        Assert.Equal(5, GameManager.SelectChapter);
        Play.NoException();
    }

    [Fact]
    public void AReplayedChaptersBossGivesNoTreasureAndReturnsToTheMap() {
        // Chapter 2 is played while chapter 3 is reached, so this is a replay.
        BeforeBoss(2, 3);
        Assert.Equal(Localization.Get("char0Bossment2").Split('&')[0], Text("UI_Talk/T_Talk"));
        Play.Do("send GameManager OnSkip", "wait 0.5");
        Kill();
        Play.Do("wait 5");
        Assert.False(Open("Popup_Treasure"));
        Assert.Empty(Object.FindObjectsOfType<TreasureControl>());
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.True(Open("Popup_Map"));
        Assert.Equal(3, UserData.UserChapter);
        // Play.Boot sets equipItem to a new Stat("0"), so a sum of zero shows that no item was
        // added.
        Assert.Equal(0, UserData.equipItem.MinAtk(false) + UserData.equipItem.Hp(false));
        Play.NoException();
    }

    [Fact]
    public void TheChapterTenBossOnTheNewestChapterGivesAnArtifactAndStrongerMonsters() {
        BeforeBoss(10, 10);
        Play.Do("send GameManager OnSkip", "wait 0.5");
        Kill();
        Play.Do("wait 2");
        // The first chapter-10 clear gives the first artifact and raises the clear count to 1.
        Assert.Equal(1, UserData.ArtifactCount);
        Assert.Equal(1, UserData.ClearCount);
        Assert.Equal(Localization.Get("artifactname0"), Text("UI_Popup/Popup_Congratulation(Clone)/Artifact/T_Name"));
        Play.Do("send UI_Popup/Popup_Congratulation(Clone)/BT_Ok OnClick");
        Assert.Equal(Localization.Get("endLose1header"), Text("UI_Popup/Popup_Help(Clone)/T_Head"));
        // The popups come in this order: help, then treasure, then the last talk and the chapter
        // clear.
        Play.Do("send UI_Popup/Popup_Help(Clone)/BT_Ok OnClick", "wait 3",
            "send UI_Popup/Popup_Treasure(Clone)/BT_Back OnClick", "send GameManager OnSkip", "send UI_Popup/Popup_ChapterClear(Clone)/BT_Chapter OnClick", "wait 0.1");
        Assert.Equal(11, UserData.UserChapter);
        // A cleared game makes every monster below level 120 stronger: the Slime's 91 HP become
        // (91 + 900) * 1.2.
        Play.Chapter(1);
        // (91 + 900) * 1.2 is 1189.2, shown as 1189.
        Assert.Contains("T_MonsterHp: 1189 / 1189", Show());
        Play.NoException();
    }

    [Fact]
    public void WithoutTheArtifactsJinWinsTheFirstVisitAndTheBlackHoleLeadsToMain() {
        Boot(11);
        Play.Chapter(11);
        Play.Do("wait 1.6");
        Assert.Equal(Localization.Get("bossname11"), Text("UI_Game/T_MonsterName"));
        // With no artifacts the chapter-11 boss does not ask to fight.
        Assert.False(Open("Popup_JinBoss"));
        string[] lines = Localization.Get("char0JinBossNotFightment11").Split('&');
        Assert.Equal(lines[0], Text("UI_Talk/T_Talk"));
        // Each OnTalk shows the next '&'-separated line; on the second the monster attacks.
        Play.Do("send GameManager OnTalk");
        Assert.Equal(lines[1], Text("UI_Talk/T_Talk"));
        Assert.True(Find("UI_Talk/T_BossName").GetComponent<UILabel>().enabled);
        Assert.Equal("Attack_1", GameManager.instance.monster.spine.AnimationName);
        Play.Do("send GameManager OnTalk", "wait 0.5");
        Assert.Equal("Death", GameManager.instance.character.spine.AnimationName);
        Play.Do("wait 1");
        // The hero dies, a black hole appears a second later, and 2.5 s after that the game is
        // back on Main.
        Assert.NotNull(Object.FindObjectOfType<BlackHole>());
        Play.Do("wait 2.5");
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal(Localization.Get("endLoseheader"), Text("UI_Popup/Popup_Help(Clone)/T_Head"));
        // The event is marked as seen while the boss stays unbeaten, so the visit happens once.
        Assert.True(UserData.BossEvent);
        Assert.False(UserData.BossClear);

        // Once only: the next visit is the chapter's own first stage.
        Play.Chapter(11);
        // The second visit plays chapter 11's first stage, a Normal stage at level 121.
        Assert.Equal("LV.121", Text("UI_Game/T_MonsterLevel"));
        Assert.Equal(MonsterData.StageType.Normal, MonsterData.stageType);
        Play.NoException();
    }

    [Fact]
    public void WithAllArtifactsJinAsksAndItsFirstWinPlaysTheEndingToMain() {
        Boot(11);
        UserData.ArtifactCount = 5;
        Play.Chapter(11);
        // With five artifacts a popup asks; turning down the fight plays the chapter's usual start
        // at level 121.
        Play.Do("send UI_Popup/Popup_JinBoss(Clone)/BT_NotFight OnClick", "wait 1.6");
        Assert.Equal("LV.121", Text("UI_Game/T_MonsterLevel"));
        Assert.Equal(Localization.Get("char0Startment11").Split('&')[0], Text("UI_Talk/T_Talk"));

        // The game goes back to Main, so the popup asks again on the next visit.
        Play.Do("load Main");
        Play.Chapter(11);
        Play.Do("send UI_Popup/Popup_JinBoss(Clone)/BT_Fight OnClick", "wait 1.6");
        Assert.Equal(Localization.Get("char0JinBossFightment11").Split('&')[0], Text("UI_Talk/T_Talk"));
        Play.Do("send GameManager OnSkip", "wait 0.5");
        Kill();
        Play.Do("wait 5", "send UI_Popup/Popup_Treasure(Clone)/BT_Back OnClick");
        Assert.True(UserData.BossClear);
        Assert.Equal(11, UserData.UserChapter);
        string[] lines = Localization.Get("char0Endingment11").Split('&');
        Assert.Equal(lines[0], Text("UI_Talk/T_Talk"));
        // Three taps run the ending talk through. After 3 s the ending text scrolls, and 10 s
        // later the game returns to Main.
        Play.Do("send GameManager OnTalk", "send GameManager OnTalk", "send GameManager OnTalk", "wait 3");
        Assert.Equal(Localization.Get("ending"), Text("UI_Popup/Popup_Ending(Clone)/Panel/T_Text"));
        Assert.True(Find("UI_Popup/Popup_Ending(Clone)/Panel/T_Text").GetComponent<TweenPosition>().enabled);
        Play.Do("wait 10");
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal(Localization.Get("endJinBossClearheader"), Text("UI_Popup/Popup_Help(Clone)/T_Head"));
        Play.NoException();
    }

    [Fact]
    public void TheAbyssBossTalksAndItsFirstClearEndsInMainWithTheAbyssHelp() {
        // This first boot only checks the chapter's first level; BeforeBoss boots again by itself.
        Boot(20);
        Play.Chapter(20);
        Assert.Equal("LV.211", Text("UI_Game/T_MonsterLevel"));
        BeforeBoss(20, 20);
        Assert.Equal(Localization.Get("char0Bossment12").Split('&')[0], Text("UI_Talk/T_Talk"));
        // Chapter 20's boss is at level 300.
        Assert.Equal("LV.300", Text("UI_Game/T_MonsterLevel"));
        Play.Do("send GameManager OnSkip", "wait 0.5");
        Kill();
        Play.Do("wait 5");
        Assert.Contains(Localization.Get("equipitem11"), Text("UI_Popup/Popup_Treasure(Clone)/T_Head"));
        Play.Do("send UI_Popup/Popup_Treasure(Clone)/BT_Back OnClick");
        Assert.Equal(Localization.Get("char0Endment12").Split('&')[0], Text("UI_Talk/T_Talk"));
        Play.Do("send GameManager OnSkip", "wait 0.1");
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal(Localization.Get("endAbyssClearheader"), Text("UI_Popup/Popup_Help(Clone)/T_Head"));
        // The first abyss clear marks the abyss boss and opens chapter 21.
        Assert.True(UserData.AbyssBossClear);
        Assert.Equal(21, UserData.UserChapter);
        Play.NoException();
    }

    [Fact]
    public void TheDeepAbyssGoesOnFromTheBestStageWithRandomBossesAndItsTableFromLevel350() {
        Boot(21);
        Play.Chapter(21);
        // The deep abyss goes on one level past the best stage, and its boss type is drawn from 22
        // to 33.
        Assert.Equal("LV.301", Text("UI_Game/T_MonsterLevel"));
        Assert.InRange(int.Parse(MonsterData.Type), 22, 33);
        Assert.StartsWith(Localization.Get("deepabyss") + " ", Text("UI_Game/T_MonsterName"));
        // Below level 400 the monster steals nothing of its hits.
        Assert.Equal(0, GameManager.instance.monster.bloodSteal.EncToDecFloat());

        Boot(21);
        // With a best stage of 420 the next level is 421, which is past 400.
        UserData.UserBestStage = 420;
        Play.Chapter(21);
        Assert.Equal("LV.421", Text("UI_Game/T_MonsterLevel"));
        // Levels from 400 draw one of the last three rows: the flags (the bad piece always on),
        // the timings and the speed come from it, and the monster steals 15% of its hits.
        int flags = MonsterData.keyBoardEnableByStage.Count(on => on);
        // The drawn row is found among the rows after the first three by its decrypted time and
        // speed; Single fails when none or more than one match.
        System.Collections.Generic.Dictionary<string, string> row = MonsterData.DeepAbyssDB.Skip(3)
            .Single(r => r["time"] == Lock.Decrypt(MonsterData.baseTime) && r["speed"] == Lock.Decrypt(MonsterData.Speed));
        Assert.True(MonsterData.keyBoardEnableByStage[0]);
        // The count is the bad piece's flag plus the row's normal and boss counts.
        Assert.Equal(1 + int.Parse(row["normal"]) + int.Parse(row["boss"]), flags);
        Assert.Equal(0.15f, GameManager.instance.monster.bloodSteal.EncToDecFloat());
        Play.Do("wait 1.6", "send GameManager OnSkip", "wait 0.1");
        GameManager.instance.monster.currentHp = Lock.Encrypt("1000");
        Play.Do("send GameManager OnAttackButton");
        // The monster's hit on the tap heals it by 15% of MonsterControl.damage, rounded; with
        // damage 40 that is 1000 + 6 = 1006.
        Assert.Equal(1000 + Mathf.RoundToInt(MonsterControl.damage * 0.15f), GameManager.instance.monster.currentHp.EncToDecInt());
        Play.NoException();
    }

    // ---- rules ----

    [Fact]
    public void TheContinueIsOnceAGameEvenWhenFreeOrRefusedForGold() {
        Boot();
        // Owning these four SKUs, once Restore has read them, makes the continue free: the text
        // changes, and the gold stays at 499.
        foreach (string sku in new[] { "combo_event_00", "combo_event_01", "combo_event_02", "combo_event_03" })
            AndroidInAppPurchaseManager.TestAddOwned(sku);
        Play.Chapter(1);
        ShopManager.Instance.Restore();
        Play.Do("wait 1.6", "send GameManager OnSkip", "wait 0.1");
        Die();
        Assert.Equal(Localization.Get("notadcontinue"), Text(Over + "AdContinue/T_AdContinue"));
        Play.Do("send " + Over + "AdContinue/BT_Continue OnClick", "wait 0.5");
        Assert.Equal(499, UserData.UserGold);
        Assert.True(GameManager.touchEnable);

        // With every bonus owned the one offer left is the hero pack, its four heroes shown.
        Die();
        // Even a free continue is once a game.
        Assert.Null(Find(Over + "AdContinue/BT_Continue"));
        Assert.Equal(4, Find(Over + "InAppCharacter").GetComponentsInChildren<CharacterControl>().Length);
        Assert.Equal(Localization.Get("inappCharacterPack1"), Text(Over + "InAppCharacter/T_InAppCharacter"));
        Play.Do("send " + Over + "InAppCharacter/Info/BT_Buy OnClick", "wait 0.2");
        Assert.Contains("purchase(combo_character_package_01)", AndroidInAppPurchaseManager.Calls);
        // The purchase call is made, but the store does not pay, so hero 10 stays not owned.
        Assert.False(UserData.EnctoDecBool(UserData.charInfo[10].own));
        // The pack's gold bonus waits for the next paid purchase: none of another test.
        ShopManager.bonus = Lock.Encrypt("0");

        // Too little gold: the message, and the hero stays down.
        Boot();
        // With 50 gold the continue cannot be paid: a message shows, the game over stays open, the
        // continue is switched off and the gold is untouched.
        UserData.UserGold = 50;
        Play.Chapter(1);
        Play.Do("wait 1.6", "send GameManager OnSkip", "wait 0.1");
        Die();
        Play.Do("send " + Over + "AdContinue/BT_Continue OnClick");
        Assert.Equal(Localization.Get("notenoughgold"), Text("UI_Popup/Popup_Message(Clone)/T_Message"));
        Assert.True(Open("Popup_GameOver"));
        Assert.False(GameManager.instance.ContinueEnable);
        Assert.Equal(50, UserData.UserGold);
    }

    [Fact]
    public void TheImmortalArtifactKeepsTheHeroAtOneHpOnceAGame() {
        Boot();
        UserData.ArtifactCount = 5;
        Play.Chapter(1);
        Play.Do("wait 1.6", "send GameManager OnSkip", "wait 0.1");
        // With five artifacts the hero's full HP is 1100; at 5 HP a bad hit leaves it at 1 HP and
        // in play.
        GameManager.instance.character.currentHp = Lock.Encrypt("5");
        GameManager.Action(KeyBoardManager.Type.NagativeBad);
        Assert.Contains("T_UserHp: 1 / 1100", Show());
        Assert.True(GameManager.touchEnable);
        // The second hit in the same game kills, and the game over follows.
        GameManager.Action(KeyBoardManager.Type.NagativeBad);
        Play.Do("wait 2.1");
        Assert.True(Open("Popup_GameOver"));
    }

    [Fact]
    public void ChapterAndSelectedChapterStopAtTwentyOne() {
        Boot(21);
        Play.Chapter(21);
        Play.Do("wait 1.6", "send GameManager OnSkip", "wait 0.1");
        Kill();
        Play.Do("wait 2");
        // A stage cleared in chapter 21 keeps both chapters at 21; the stage moves to 2 and the
        // best stage to 301.
        Assert.Equal(21, UserData.UserChapter);
        Assert.Equal(21, GameManager.SelectChapter);
        Assert.Equal(2, GameManager.instance.Stage);
        Assert.Equal(301, UserData.UserBestStage);

        // A boss clear on chapter 20 while chapter 21 is reached also does not go past 21.
        BeforeBoss(20, 21);
        Play.Do("send GameManager OnSkip", "wait 0.5");
        Kill();
        Play.Do("wait 2");
        Assert.Equal(21, UserData.UserChapter);
        Assert.Equal(21, GameManager.SelectChapter);
    }

    [Fact]
    public void TheArtifactsStopAtFiveAndTheClearCountAtFour() {
        BeforeBoss(10, 10);
        // With both values at their caps, the clear still opens chapter 11, but neither value
        // rises and no artifact popup shows.
        UserData.ArtifactCount = 5;
        UserData.ClearCount = 4;
        Play.Do("send GameManager OnSkip", "wait 0.5");
        Kill();
        Play.Do("wait 2");
        Assert.Equal(11, UserData.UserChapter);
        Assert.Equal(5, UserData.ArtifactCount);
        Assert.Equal(4, UserData.ClearCount);
        Assert.False(Open("Popup_Congratulation"));
    }
}
