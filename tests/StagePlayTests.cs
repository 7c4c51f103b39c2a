/*
 * Plays a stage from boot to level-up through the Play helper and checks what it shows and what it
 * keeps. Each test boots or enters the lane, drives the game with Play.Do commands ("wait",
 * "send", "key", "show"), taps, or waits frame by frame with Host.Wait. It then reads the result
 * from the "show" dump of labels and from static game state. Numbers are kept encoded: they are
 * written through Lock.Encrypt and read back through UserData.EncToDecInt. Tests of saving note
 * the save path, boot again from it, and assert on what was reloaded. Most tests end with
 * Play.NoException.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The jobs of a stage, played through the example's scenes: Intro and Main, the chapter map, the
/// stage start (tutorial, title, talk), the lane, the attack tap, the clear and the level-up pick;
/// then the rules they rest on.
/// </summary>
public class StagePlayTests {

    /// <summary>
    /// Command prefixes for Play.Do: Tuto is already a full click on the tutorial popup, while Stat
    /// needs a child path and an event added at each use.
    /// </summary>
    const string Tuto = "send UI_Popup/Popup_Tuto(Clone) OnClick", Stat = "send UI_Popup/Popup_Stat(Clone)";

    /// <summary>
    /// Each getter decodes afresh on every read, so a wait loop such as the one on HeroHp sees the
    /// value change.
    /// </summary>
    static int HeroHp { get { return UserData.EncToDecInt(GameManager.instance.character.currentHp); } }
    static int MonsterHp { get { return UserData.EncToDecInt(GameManager.instance.monster.currentHp); } }
    static int Combo { get { return UserData.EncToDecInt(GameManager.combo); } }

    [Fact]
    public void IntroLoadsTheSavedProgressAndANewDayRefillsTheRaidTickets() {
        // The returned path is what later Boot calls reload from.
        string save = Play.NewSave();
        Play.Boot(save);
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal(17, UserData.characterAttribute.Count);
        // The expected text is formatted with N0 in the current culture, so it matches however
        // that culture groups thousands.
        Assert.Contains("UI_Main/T_Gold: " + UserData.UserGold.ToString("N0"), Play.Do("show"));
        UserData.UserGold = 1234;
        UserData.SelectCharacter = 2;
        UserData.UserChapter = 3;
        UserData.RaidTicket = 0;
        // What this process holds is forgotten, as a new start's would be: only the save can tell.
        UserData.userGold = UserData.selectCharacter = UserData.raidTicket = Lock.Encrypt("9");

        // The assertions below expect the values set above, not the "9" written over the fields,
        // so they can only come from the save.
        Play.Boot(save);
        Assert.Contains("UI_Main/T_Gold: 1,234", Play.Do("show"));
        Assert.Equal(2, UserData.SelectCharacter);
        Assert.Equal(3, UserData.UserChapter);
        Assert.Equal(0, UserData.RaidTicket);

        // Stores yesterday as the "time" entry, in the invariant culture, so the next boot counts
        // a new day and the raid tickets go from 0 to 3.
        UserData.DataSave(Lock.Encrypt(DateTime.Today.AddDays(-1).ToString(CultureInfo.InvariantCulture)), "time");
        Play.Boot(save);
        Assert.Equal(3, UserData.RaidTicket);

        // A start after the device's language and region changed still reads the save, and the
        // tables' decimals.
        int hp = UserData.GetHp(1);
        // The culture is restored before the assertions, so a failing assertion cannot leave de-DE
        // set for later tests.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("ko-KR");
        Play.Boot(save);
        CultureInfo.CurrentCulture = new CultureInfo("en-US");
        Play.Boot(save);
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // In de-DE the comma is the decimal separator, so this HP has to match the one read in the
        // original culture.
        int hpThere = UserData.GetHp(1);
        CultureInfo.CurrentCulture = culture;
        Assert.Equal(1234, UserData.UserGold);
        Assert.Equal(hp, hpThere);
        Play.NoException();
    }

    [Fact]
    public void TheMapStartsAReachedChapterOnly() {
        Play.Boot();
        // A new save has reached only chapter 1, so chapter 2 leaves the Main scene loaded, while
        // chapter 1 loads Game and records the choice.
        Play.Chapter(2);
        Assert.Equal("Main", Application.loadedLevelName);
        Play.Chapter(1);
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.Equal(1, GameManager.SelectChapter);
        Play.NoException();
    }

    [Fact]
    public void AStageStartsWithTheTablesMonsterTheHeroTheTitleAndTheStartTalk() {
        Play.Boot();
        // With the tutorial marked clear, the start goes straight to the title and the talk.
        UserData.TutoClear = true;
        Play.Chapter(1);
        string show = Play.Do("show");
        // Chapter 1 stage 1: level 1 (StageLevelDB), type 0 (StageTypeDB), a Slime of model 1.
        foreach (string label in new[] { "T_MonsterName: Slime", "T_MonsterLevel: LV.1", "T_MonsterHp: 91 / 91", "T_MonsterAtk: 11 - 16",
                "T_MonsterExp: EXP : 7", "T_UserHp: 100 / 100", "T_UserAtk: [ffff00]4 - 9[-]", "T_UserLevel: LV.1", "T_UserExp: Next : 5",
                "T_Chapter: " + Localization.Get("chaptername1"), "PB_MonsterHp = 1.00" })
            Assert.Contains(label, show);
        Assert.True(GameManager.instance.t_chapter.animation.IsPlaying("Chapter"));
        Assert.DoesNotContain("UI_Talk", show);

        // The talk is absent right after the start and appears within 1.5 s, with touch disabled
        // while it is open.
        show = Play.Do("wait 1.5", "show");
        Assert.Contains("UI_Talk/T_Name: " + Localization.Get("charname0"), show);
        // The talk's lines are separated by '&', and only the first one shows at first.
        Assert.Contains("UI_Talk/T_Talk: " + Localization.Get("char0Startment1").Split('&')[0], show);
        Assert.False(GameManager.touchEnable);
        Play.NoException();
    }

    [Fact]
    public void TheFirstPlayGoesThroughTheTutorialToTheStartTalk() {
        Play.Boot();
        Play.Chapter(1);
        Assert.Contains("Popup_Tuto(Clone)/T_Text: " + Localization.Get("gametutostart"), Play.Do("show"));
        // Each tap: the text of the step, and the monster losing 2 to each tutorial hit (hit,
        // critical, skill); the monster's own hit takes 1.
        string[] text = { "gametuto0", "gametuto0", "gametuto1", "gametuto2", "gametuto3", "gametuto4", "gametuto5" };
        // The monster goes 91 → 89 → 87 on the early hit steps and 85 on the sixth tap, while the
        // hero drops from 100 to 99 from the fifth tap on.
        int[] monsterHp = { 91, 89, 87, 87, 87, 85, 85 };
        for (int step = 0; step < text.Length; step++) {
            // Waits 1.2 s both before and after the tap, so that each step's text and HP are read
            // after they settle.
            string show = Play.Do("wait 1.2", Tuto, "wait 1.2", "show");
            Assert.Contains("Popup_Tuto(Clone)/T_Text: " + Localization.Get(text[step]), show);
            Assert.Contains("T_MonsterHp: " + monsterHp[step] + " / 91", show);
            Assert.Contains(step < 4 ? "T_UserHp: 100 / 100" : "T_UserHp: 99 / 100", show);
        }
        // The eighth tap closes the tutorial, and the start talk follows with the tutorial flag
        // cleared.
        string end = Play.Do("wait 1.2", Tuto, "show");
        Assert.DoesNotContain("Popup_Tuto", end);
        Assert.Contains("UI_Talk/T_Talk: " + Localization.Get("char0Startment1").Split('&')[0], end);
        Assert.False(TutoControl.tuto);
        Play.NoException();
    }

    [Fact]
    public void AGameQuitMidTutorialLeavesTheNextGamesHitsRolled() {
        Play.Boot();
        Play.Chapter(1);
        // One tutorial tap, then Escape opens the options popup and Quit returns to Main in the
        // middle of the tutorial.
        Play.Do("wait 1.2", Tuto, "key Escape", "wait 0.1", "send UI_Popup/Popup_GameOption(Clone)/BT_Quit OnClick", "wait 0.2");
        Assert.Equal("Main", Application.loadedLevelName);
        UserData.TutoClear = true;
        Play.Chapter(1);
        // Skips the start talk so the lane runs and the tap lands.
        Play.Do("wait 1.6", "send GameManager OnSkip", "wait 0.1");
        Play.Tap(good: true);
        // An upper bound of 88 means the hit took at least 3, more than the tutorial's fixed 2, so
        // the hit was rolled.
        Assert.InRange(UserData.EncToDecInt(GameManager.instance.monster.currentHp), 0, 88);
        Play.NoException();
    }

    [Fact]
    public void TheTalkGoesLineByLineAndItsEndStartsTheLane() {
        Play.Boot();
        UserData.TutoClear = true;
        Play.Chapter(1);
        string[] lines = Localization.Get("char0Startment1").Split('&');
        Assert.Equal(2, lines.Length);
        Assert.Contains("UI_Talk/T_Talk: " + lines[0], Play.Do("wait 1.5", "show"));
        // A tap while the talk is open does nothing.
        string show = Play.Do("send GameManager OnAttackButton", "wait 0.5", "send GameManager OnTalk", "show");
        Assert.Contains("UI_Talk/T_Talk: " + lines[1], show);
        Assert.Contains("T_MonsterHp: 91 / 91", show);
        Assert.Contains("T_UserHp: 100 / 100", show);

        // The second OnTalk ends the talk, enables touch and lays out 4 pieces, and within 0.5 s
        // the bar has moved more than 0.2 past the left end.
        show = Play.Do("send GameManager OnTalk", "wait 0.5", "show");
        Assert.DoesNotContain("UI_Talk", show);
        Assert.True(GameManager.touchEnable);
        Assert.Equal(4, GameManager.instance.keyBoards.GetComponentsInChildren<KeyBoardControl>().Length);
        Assert.True(GameManager.instance.bar.transform.position.x > KeyBoardManager.leftPos.x + 0.2f);
        Play.NoException();
    }

    [Fact]
    public void HarmfulPiecesComeByTheStageTimingsAndAtTheEndTheMonsterHitsAndTheComboResets() {
        Play.ToLane();
        // The Slime enables bad pieces only; the first comes baseTime - modTime (3 - 1.5 s) after
        // the lane starts, at the right end, and slides left at the level's speed (0.2).
        Play.Do("wait 1.3");
        Assert.Empty(GameObject.FindGameObjectsWithTag("NagativeKeyBoard"));
        Play.Do("wait 0.2");
        KeyBoardControl bad = GameObject.FindGameObjectsWithTag("NagativeKeyBoard").Single().GetComponent<KeyBoardControl>();
        Assert.Equal(KeyBoardManager.Type.NagativeBad, bad.type);
        float x = bad.transform.position.x;
        Play.Do("wait 1");
        // After 1 s at speed 0.2 the piece is 0.2 further left, checked to 2 decimals.
        Assert.Equal(x - 0.2f, bad.transform.position.x, 2);

        // The good tap raises the combo to 1, then the loop waits until the bad piece reaches the
        // end and the monster hits.
        Play.Tap(good: true);
        Assert.Equal(1, Combo);
        while (HeroHp == 100)
            Host.Wait(Host.Frame);
        // The Slime hits for 11 - 16, so the hero is left at 84 - 89.
        Assert.InRange(HeroHp, 100 - 16, 100 - 11);
        string show = Play.Do("show");
        Assert.Contains("T_UserHp: " + HeroHp + " / 100", show);
        // The bar shows HP as a fraction: 86 HP reads as 0.86.
        Assert.Contains("PB_UserHp = " + (HeroHp / 100f).ToString("0.00"), show);
        Assert.Contains("UI_Game/T_Combo: 0 Combo", show);
        Assert.Contains("SP_ComboGage = 0.00", show);
        Play.NoException();
    }

    [Fact]
    public void AGoodPieceUnderTheBarIsHitAndATapOnNothingLetsTheMonsterHit() {
        Play.ToLane();
        KeyBoardManager.Type type = Play.Tap(good: true);
        // Damage is measured from the Slime's full 91.
        int damage = 91 - MonsterHp;
        // A normal hit rolls the hero's 4 - 9; a critical one takes 150% of the roll.
        if (type == KeyBoardManager.Type.Normal)
            Assert.InRange(damage, 4, 9);
        else
            Assert.InRange(damage, 6, 13);
        // Exactly one hud number shows the damage, white for a normal hit and yellow for a
        // critical one.
        HudTextControl number = GameManager.instance.ui_hudtext.GetComponentsInChildren<HudTextControl>().Single();
        Assert.Equal(damage.ToString(), number.GetComponent<UILabel>().text);
        Assert.Equal(type == KeyBoardManager.Type.Normal ? Color.white : Color.yellow, number.GetComponent<UILabel>().color);
        string show = Play.Do("wait 0.3", "show");
        Assert.Contains("T_MonsterHp: " + MonsterHp + " / 91", show);
        Assert.Contains("UI_Game/T_Combo: 1 Combo", show);
        // A combo of 1 fills the gauge to 0.20 and raises the bar speed from 0.6 to 0.65.
        Assert.Contains("SP_ComboGage = 0.20", show);
        Assert.Equal(0.65f, GameManager.speed, 3);

        // Waits until every piece has left the lane, so the next attack hits nothing.
        while (KeyBoardManager.keyBoards.Count > 0)
            Host.Wait(Host.Frame);
        int monsterHp = MonsterHp;
        show = Play.Do("send GameManager OnAttackButton", "wait 0.3", "show");
        Assert.Equal(monsterHp, MonsterHp);
        Assert.InRange(HeroHp, 100 - 16, 100 - 11);
        Assert.Contains("T_UserHp: " + HeroHp + " / 100", show);
        Assert.Contains("UI_Game/T_Combo: 0 Combo", show);
        Play.NoException();
    }

    [Fact]
    public void AClearGivesSavedExpAndAPotionThatHealsOnLandingThenTheNextMonsterComes() {
        Play.ToLane(seed: 3, sureCritical: true);
        string save = Application.persistentDataPath;
        // Level 2 already (5 exp): the Slime's 7 do not reach level 3, so no stat pick interrupts.
        UserData.charInfo[0].exp = Lock.Encrypt("5");
        // The hero starts at half HP, so the potion's heal can be seen.
        GameManager.instance.character.currentHp = Lock.Encrypt("50");
        int gold = UserData.UserGold;
        // LastHp and one good tap clear the Slime, as the exp gain checked next shows.
        Play.LastHp();
        Play.Tap(good: true);
        Play.Do("wait 1.5");
        Assert.Equal(12, UserData.EncToDecInt(UserData.charInfo[0].exp));
        // The potion pops out of the monster and falls onto the floor.
        Transform potion = GameObject.Find("Effect").GetComponentsInChildren<PotionControl>().Single().transform;
        Play.Do("wait 1");
        // One second after the clear, the potion rests at y = -0.06.
        Assert.Equal(-0.06f, potion.position.y, 2);

        string show = Play.Do("wait 3", "show");
        // The hero goes from 50 to 60 HP and gold is unchanged, because below full HP the drop is
        // the potion.
        Assert.Contains("T_UserHp: 60 / 100", show);
        Assert.Equal(gold, UserData.UserGold);
        Assert.Equal(2, GameManager.instance.Stage);
        // Stage 2 brings the Goblin; 12 exp is 3 short of level 3's 15.
        foreach (string label in new[] { "T_MonsterName: Goblin", "T_MonsterLevel: LV.2", "T_MonsterHp: 131 / 131", "T_UserLevel: LV.2", "T_UserExp: Next : 3" })
            Assert.Contains(label, show);
        Assert.DoesNotContain("Popup_Stat", show);
        GameStageBarControl stageBar = GameManager.instance.ssp_stagebar;
        // The stage bar switches from the first marker to sp_On, which sits on its parent's
        // position.
        Assert.False(stageBar.sp_firstOn.enabled);
        Assert.True(stageBar.sp_On.enabled);
        Assert.Equal(stageBar.sp_On.transform.parent.position, stageBar.sp_On.transform.position);
        Assert.True(GameManager.touchEnable);
        Play.NoException();

        Play.Boot(save);
        Assert.Equal(12, UserData.EncToDecInt(UserData.charInfo[0].exp));
    }

    [Fact]
    public void ALevelUpOpensTheStatPickAndThePickedStatRisesAndIsSaved() {
        // A new hero with 0 exp reaches level 2 (5 exp) from the Slime's 7, so the stat pick
        // opens.
        Play.ToLane();
        string save = Application.persistentDataPath;
        // In a region that groups thousands with a dot, the gold label counts up all the same.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        UserData.UserGold = 5000;
        MainManager.Refresh();
        int gold = UserData.UserGold;
        Play.LastHp();
        Play.Tap(good: true);
        string show = Play.Do("wait 4.5", "show");
        // Formatted while de-DE is still active, so the expected gold uses dot grouping, such as
        // 5.003.
        string shownGold = UserData.UserGold.ToString("N0");
        CultureInfo.CurrentCulture = culture;
        Assert.Contains("UI_Game/T_Gold: " + shownGold, show);
        // The first level-up teaches the pick: min attack, max attack and HP (with a double gain).
        Assert.Contains("BT_MinAtk/Label: " + Localization.Get("minatk") + "\n+2", show);
        Assert.Contains("BT_MaxAtk/Label: " + Localization.Get("maxatk") + "\n+4", show);
        // The HP gain of +130 takes the hero from 100 to the 230 checked after the pick.
        Assert.Contains("BT_Hp/Label: " + Localization.Get("hp") + "\n+130", show);
        Assert.Contains("SP_Tuto/T_Text: " + Localization.Get("leveltuto0"), show);
        // At full HP the drop is gold.
        Assert.InRange(UserData.UserGold - gold, 1, 6);

        // The tutorial takes two taps on its text, then lets only HP be picked.
        int minAtk = UserData.GetMinAtk();
        // Two taps move the tutorial on to its leveltuto2 text, and a click on min attack is then
        // ignored.
        show = Play.Do(Stat + "/SP_Tuto OnClick", "wait 1.1", Stat + "/SP_Tuto OnClick", "wait 1.1", Stat + "/BT_MinAtk OnClick", "show");
        Assert.Contains("SP_Tuto/T_Text: " + Localization.Get("leveltuto2"), show);
        Assert.Equal(minAtk, UserData.GetMinAtk());
        // Picking HP closes the popup and raises HP to 230 / 230, the Goblin comes next, and touch
        // returns.
        show = Play.Do(Stat + "/BT_Hp OnClick", "wait 2.5", "show");
        Assert.DoesNotContain("Popup_Stat", show);
        Assert.Contains("T_UserHp: 230 / 230", show);
        Assert.Contains("T_MonsterName: Goblin", show);
        Assert.True(GameManager.touchEnable);
        Assert.True(UserData.LevelTutoClear);
        Play.NoException();

        // After a reboot from the save, the HP pick is still there.
        Play.Boot(save);
        Assert.Equal(230, UserData.GetHp());
    }

    // The rules the jobs rest on.

    [Fact]
    public void AHarmfulPieceAtTheEndIsDodgedByEvasionOnly() {
        // Action is called directly, as if a bad piece reached the end of the lane.
        Play.ToLane();
        int dodged = 0;
        for (int evasion = 0; evasion < 2; evasion++) {
            // Level 1 evasion is 0%; a high level is capped at 66%.
            UserData.charInfo[0].evs = Lock.Encrypt(evasion == 0 ? "1" : "500");
            for (int i = 0; i < 40; i++) {
                // Refills HP each round, so a dodge shows as HP still at 100.
                GameManager.instance.character.HpMax();
                GameManager.Action(KeyBoardManager.Type.NagativeBad);
                string show = Play.Do("show");
                if (HeroHp == 100) {
                    dodged++;
                    Assert.Contains(": " + Localization.Get("DODGE"), show);
                } else {
                    Assert.InRange(HeroHp, 100 - 16, 100 - 11);
                }
            }
            if (evasion == 0)
                Assert.Equal(0, dodged);
        }
        // Only the 40 rounds at 66% can dodge, about 26 on average; the range allows for chance
        // but needs both dodges and hits.
        Assert.InRange(dodged, 10, 39);
        Play.NoException();
    }

    [Fact]
    public void ATapOnAHarmfulPieceBlocksItAndKeepsTheCombo() {
        Play.ToLane();
        // The monster outlives the taps: no clear and no level-up pick stops the lane.
        GameManager.instance.monster.currentHp = Lock.Encrypt("100000");
        int taps = 1;
        // The count includes the tap on the bad piece.
        while (Play.Tap() != KeyBoardManager.Type.NagativeBad)
            taps++;
        Assert.Contains(": " + Localization.Get("BLOCK"), Play.Do("show"));
        Play.Do("wait 0.6");
        Assert.Equal(100, HeroHp);
        // The combo equals every tap, so a block adds to the combo just as a hit does.
        Assert.Equal(taps, Combo);
        Assert.Empty(GameObject.FindGameObjectsWithTag("NagativeKeyBoard"));
        Play.NoException();
    }

    [Fact]
    public void TheBarSpeedsUpWithTheComboAndSlowsBackWhenTheMonsterHits() {
        Play.ToLane();
        // Each combo step adds 0.05 to the speed: 0.6 + 4 × 0.05 = 0.8, and the monster's hit sets
        // it back to 0.6.
        Assert.Equal(0.6f / 30, BarStep(), 4);
        for (int i = 0; i < 4; i++)
            Play.Tap(good: true);
        Assert.Equal(0.8f / 30, BarStep(), 4);
        GameManager.Action(KeyBoardManager.Type.NagativeBad);
        Assert.Equal(0.6f / 30, BarStep(), 4);
    }

    // How far the bar moves in one frame, away from the lane's ends.
    static float BarStep() {
        // Only a step with both ends within 0.4 of the centre counts, so a turn at the lane's end
        // cannot shorten it.
        while (true) {
            float x = GameManager.instance.bar.transform.position.x;
            Host.Wait(Host.Frame);
            float step = Math.Abs(GameManager.instance.bar.transform.position.x - x);
            if (Math.Abs(x) < 0.4f && Math.Abs(GameManager.instance.bar.transform.position.x) < 0.4f)
                return step;
        }
    }

    [Fact]
    public void ExactlyTheExpALevelNeedsRaisesIt() {
        Play.ToLane();
        // 8 exp is level 2 with 3 of its 10; the Slime's 7 make 15, level 3 exactly.
        UserData.charInfo[0].exp = Lock.Encrypt("8");
        Play.LastHp();
        Play.Tap(good: true);
        string show = Play.Do("wait 4", "show");
        Assert.Contains("T_UserLevel: LV.3", show);
        Assert.Contains("T_UserExp: Next : 16", show);
        Assert.Contains("Popup_Stat", show);
        Assert.Equal("1", Lock.Decrypt(StatPointPopup.levelupCount));
    }

    [Fact]
    public void APickRaisesItsStatByTheGainItShows() {
        Play.ToLane(seed: 2);
        // With the level tutorial cleared, the popup offers any three stats.
        UserData.LevelTutoClear = true;
        Play.LastHp();
        Play.Tap(good: true);
        Play.Do("wait 4");
        StatPointPopup popup = StatPointPopup.popup.GetComponent<StatPointPopup>();
        GameObject[] offered = popup.buttons.Where(b => b.activeSelf).ToArray();
        Assert.Equal(3, offered.Length);
        // The getters follow the order of popup.buttons, so a button's index picks its stat.
        Func<float>[] stats = { () => UserData.GetMinAtk(), () => UserData.GetMaxAtk(), () => UserData.GetHp(),
            () => UserData.GetCri(), () => UserData.GetCp(), () => UserData.GetEvs() };
        Func<float> stat = stats[Array.IndexOf(popup.buttons, offered[0])];
        string label = offered[0].transform.Find("Label").GetComponent<UILabel>().text;
        // The gain is the text after '+' with any '%' removed, parsed in the invariant culture.
        float gain = float.Parse(label.Substring(label.IndexOf('+') + 1).TrimEnd('%'), CultureInfo.InvariantCulture);
        float before = stat();
        Play.Do("send UI_Popup/Popup_Stat(Clone)/" + offered[0].name + " OnClick");
        // The stat must rise by the shown gain, checked to 1 decimal.
        Assert.Equal(before + gain, stat(), 1);
        Play.NoException();
    }
}
