/*
 * Plays the raid end to end through Play's helpers, sending the example's commands and stepping
 * the engine frame by frame, then checks labels in the "show" text, UserData fields and static
 * game flags. Every test first calls the local Boot, which clears Main's help situation and the
 * in-app purchase manager's test state before Play.Boot resets UserData, so nothing leaks from an
 * earlier test. ToRaid enters a raid with a sturdy hero and sure criticals, and Until, TapOn and
 * Fall then drive the fight. Until fails the test once its game-time deadline passes, where
 * Play.Until gives up quietly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The raid, played through the example's scenes: the raid map and its entry popup, the dragon
/// fight with its fire breath and fever, the hero switch after a fall and the clear with its dragon
/// pieces and success popup; then the rules they rest on.
/// </summary>
public class RaidTests {

    /// <summary>
    /// Tuto is a whole command, not a path: sending it taps the defenseless tutorial popup once.
    /// </summary>
    const string Entry = "UI_Popup/Popup_Raid(Clone)", Over = "UI_Popup/Popup_GameOver(Clone)", Tuto = "send UI_Popup/Popup_DefenselessTuto(Clone) OnTouch";

    /// <summary>
    /// HP is stored encrypted, so both properties decode the current value on every read.
    /// </summary>
    static int HeroHp { get { return UserData.EncToDecInt(GameManager.instance.character.currentHp); } }
    static int DragonHp { get { return UserData.EncToDecInt(GameManager.instance.monster.currentHp); } }
    /// <summary>
    /// Only pieces with hp above zero count, so a piece already hit but still on the lane is left
    /// out.
    /// </summary>
    static int Pieces(KeyBoardManager.Type type) {
        return GameManager.instance.keyBoards.GetComponentsInChildren<KeyBoardControl>().Count(p => p.type == type && p.hp > 0);
    }

    // Main on a save (a new one when none is given).
    static string Boot(string save = null) {
        // A help situation left by an earlier test could open a popup on Main and block the
        // commands that follow.
        MainManager.situ = HelpPopup.Situation.None;
        AndroidInAppPurchaseManager.TestReset();
        Play.Boot(save);
        // This is the folder the game saves into; passing it back to Boot reloads that save
        // instead of starting a fresh one.
        return Application.persistentDataPath;
    }

    // Raid 1 or 2 entered from the raid map, to the end of the RaidStart talk. Hero 0 gets the HP
    // to live through the dragon's hits, and every good piece is critical so that the game's own
    // System.Random crit rolls change nothing the seed fixes.
    static void ToRaid(int raid, int seed = 1, bool talk = true) {
        // Boot comes first because Play.Boot resets UserData, which would wipe the HP and crit
        // values set below.
        Boot();
        UserData.charInfo[0].hp = Lock.Encrypt("1000");
        UserData.equipItem.cri = Lock.Encrypt("100");
        UnityEngine.Random.seed = seed;
        // The raid map opens the entry popup, Start enters the Game scene, and 1.6 s brings up the
        // RaidStart talk.
        Play.Do("send UI_Main/RaidMap OnRaid " + raid, "send " + Entry + "/BT_Start OnClick", "wait 1.6");
        // With talk false the RaidStart talk stays open, so a test can read its first line and the
        // boss labels under it.
        if (talk)
            Play.Do("send GameManager OnSkip");
    }

    /// <summary>
    /// t counts game seconds only; no real time passes, so the deadline is measured in frames
    /// stepped.
    /// </summary>
    static void Until(Func<bool> done, float seconds = 15) {
        for (float t = 0; !done(); t += Host.Frame) {
            // The check comes before each wait, so a condition that is never met fails after about
            // the given seconds instead of hanging.
            Assert.True(t < seconds, "waited " + seconds + " s");
            Host.Wait(Host.Frame);
        }
    }

    // Taps when the piece a tap hits (the highest type under the bar) is of that type.
    static void TapOn(KeyBoardManager.Type type) {
        // Max over the enum values picks the type a tap would hit; the tap waits until that type
        // is the one asked for.
        Until(() => GameManager.touchEnable && KeyBoardManager.keyBoards.Count > 0
            && KeyBoardManager.keyBoards.Max(p => p.GetComponent<KeyBoardControl>().type) == type);
        Host.Send("GameManager", "OnAttackButton");
    }

    // The hero falls to the dragon's next hit and the game over popup opens.
    static string Fall() {
        // With one HP left, the dragon's next hit is enough to end the hero.
        GameManager.instance.character.currentHp = Lock.Encrypt("1");
        Until(() => GameObject.Find(Over));
        // The short wait lets the game over popup fill its labels before show prints them.
        return Play.Do("wait 0.1", "show");
    }

    // ---- jobs ----

    [Fact]
    public void TheRaidMapOpensTheRaidAndStartSpendsOneOfItsTicketsOrAsksForOne() {
        string save = Boot();
        // 15 of 30 pieces: the label reads "15 / 30" and the fill sprite 15 / 30 = 0.5.
        UserData.RaidDragonPiece = 15;
        string show = Play.Do("send UI_Main/RaidMap OnRaid 1", "show");
        Assert.Contains(Entry + "/T_Head: " + Localization.Get("raidlongname1"), show);
        Assert.Contains(Entry + "/T_Piece: " + Localization.Get("dragonpiece") + "\n15 / 30", show);
        Assert.Contains(Entry + "/BT_Start/Label: " + Localization.Get("gamestart") + " (3/3)", show);
        Assert.Equal(0.5f, GameObject.Find(Entry + "/FS_Piece").GetComponent<UISprite>().fillAmount);
        Play.Do("send " + Entry + "/BT_Start OnClick", "wait 0.1");
        Assert.Equal("Game", Application.loadedLevelName);
        Assert.True(RaidData.RaidBattle);

        // Reloading the save shows the spent ticket was written to disk: raid 1 went from 3 to 2.
        Boot(save);
        Assert.Equal(2, UserData.RaidTicket);
        // Raid 2 draws on RaidTicket1; with none left, Start must ask for a ticket and stay on
        // Main.
        UserData.RaidTicket1 = 0;
        show = Play.Do("send UI_Main/RaidMap OnRaid 2", "send " + Entry + "/BT_Start OnClick", "wait 0.1", "show");
        Assert.Contains(Entry + "/BT_Start/Label: " + Localization.Get("gamestart") + " (0/3)", show);
        Assert.Contains("Popup_Message(Clone)/T_Message: " + Localization.Get("ticketneed"), show);
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Equal(0, UserData.RaidTicket1);
        Play.NoException();
    }

    [Fact]
    public void TheDragonsPutOutBreathLeavesItDefenselessAndTheFirstTimeTheTutorialShowsHow() {
        // The talk is left open so its first line can be checked together with the boss labels.
        ToRaid(1, talk: false);
        string show = Play.Do("show");
        foreach (string label in new[] { "T_MonsterName: " + Localization.Get("bossname13"), "T_MonsterLevel: LV.150", "T_MonsterHp: 1000000 / 1000000",
                "T_MonsterAtk: 1000 - 1500", "T_Chapter: " + Localization.Get("raidlongname1"), "UI_Talk/T_Talk: " + Localization.Get("RaidStartment1").Split('&')[0] })
            Assert.Contains(label, show);
        // The stage progress bar stays hidden during a raid.
        Assert.False(GameManager.instance.ssp_stagebar.gameObject.activeSelf);
        // The raid's fire piece comes with its bad, shield and silent pieces.
        Play.Do("send GameManager OnSkip", "wait 5.5");
        Assert.Equal(1, Pieces(KeyBoardManager.Type.NagativeFire));

        // Six seconds after the talk the dragon draws breath: three flames to hit, one X to leave.
        Play.Do("wait 0.6");
        Assert.True(FireBreathEvent.Ing);
        Assert.Equal(3, Pieces(KeyBoardManager.Type.FireBreath));
        Assert.Equal(1, Pieces(KeyBoardManager.Type.FireBreathX));
        // The breath's info line has its ## replaced with 6.
        Assert.Contains(": " + Localization.Get("firebreathinfo").Replace("##", "6"), Play.Do("show"));
        // The fire piece hit during the breath burns normal pieces only, never a flame.
        TapOn(KeyBoardManager.Type.NagativeFire);
        // The burn needs time to play out before the flames are counted again; all three must
        // still be there.
        Play.Do("wait 0.6");
        Assert.Equal(3, Pieces(KeyBoardManager.Type.FireBreath));
        for (int i = 0; i < 3; i++)
            TapOn(KeyBoardManager.Type.FireBreath);

        // The first fever: the tutorial's first tap makes the hero hit nine times (2 each, fixed
        // while a tutorial runs), its second starts the countdown that ends the fever.
        show = Play.Do("wait 0.1", "show");
        Assert.Contains("Popup_DefenselessTuto(Clone)/SP_Text/T_Text: " + Localization.Get("defenselesstuto0"), show);
        Assert.True(FireBreathEvent.FeverTime);
        show = Play.Do("wait 1", Tuto, "wait 2", "show");
        Assert.Equal(0, Pieces(KeyBoardManager.Type.FireBreathX));
        Assert.Contains("Popup_DefenselessTuto(Clone)/SP_Text/T_Text: " + Localization.Get("defenselesstuto1"), show);
        // Nine hits at 2 each take 18 HP.
        Assert.Equal(1000000 - 9 * 2, DragonHp);
        show = Play.Do("wait 1", Tuto, "wait 0.6", "show");
        // The second tutorial tap starts a countdown that shows 3 here.
        Assert.Contains("Popup_DefenselessTuto(Clone)/T_Count: 3", show);
        // Waiting out the countdown ends the fever, closes the popup and marks the breath tutorial
        // as seen.
        Play.Do("wait 3");
        Assert.Null(GameObject.Find("UI_Popup/Popup_DefenselessTuto(Clone)"));
        Assert.True(UserData.BreathTuto);
        Assert.False(FireBreathEvent.FeverTime || FireBreathEvent.Ing || TutoControl.tuto);
        Assert.True(GameManager.touchEnable);
        Play.NoException();
    }

    [Fact]
    public void AFallenHeroHandsTheRaidToAnotherOwnedHeroAndWithNoneLeftOneMoreIsOffered() {
        Boot();
        // Hero 1 is owned, so after hero 0 falls one other hero can take over.
        UserData.charInfo[1].own = Common.True;
        UnityEngine.Random.seed = 1;
        Play.Do("send UI_Main/RaidMap OnRaid 1", "send " + Entry + "/BT_Start OnClick", "wait 1.6", "send GameManager OnSkip", "wait 0.5");
        // An odd HP value makes it visible that the dragon keeps its damage across the switch.
        GameManager.instance.monster.currentHp = Lock.Encrypt("777");
        string show = Fall();
        // "1/2": one of the two owned heroes is still ready to take over.
        Assert.Contains(Over + "/Raid/T_Info1: " + Localization.Get("raidgameover1").Replace("##", "1/2"), show);
        Play.Do("send " + Over + "/Raid/BT_Raid OnClick", "wait 0.5");
        Assert.Null(GameObject.Find(Over));
        Assert.Equal(1, UserData.SelectCharacter);
        Assert.Equal("Character1(Clone)", GameManager.instance.character.name);
        // The new hero enters with its full HP, not what the fallen hero had left.
        Assert.Equal(UserData.GetHp(), HeroHp);
        Assert.Equal(777, DragonHp);
        Assert.True(GameManager.touchEnable);

        // With both heroes down, the popup offers the purchase instead of another switch.
        show = Fall();
        Assert.Contains(Over + "/InAppRaid/BT_Buy/Label: " + Localization.Get("tier1") + " " + Localization.Get("buy"), show);
        Assert.DoesNotContain(Over + "/Raid/", show);
        // The tap leaves the offer on screen and opens no loading popup, and neither the hero nor
        // the ticket count changes.
        show = Play.Do("send " + Over + "/InAppRaid/BT_Buy OnClick", "wait 0.5", "show");
        Assert.Contains(Over + "/InAppRaid/BT_Buy/Label", show);
        Assert.DoesNotContain("Popup_Loading", show);
        Assert.Equal(1, UserData.SelectCharacter);
        Assert.Equal(2, UserData.RaidTicket);
        // The switch was for this raid only: on Main the saved hero is back.
        Play.Do("wait 1.5", "send " + Over + "/BT_Ok OnClick", "wait 0.2");
        Assert.Equal(0, UserData.SelectCharacter);
        Play.NoException();
    }

    [Fact]
    public void TheDragonsDeathGivesPiecesGoldAndTheFirstClearIsPaidOnMain() {
        ToRaid(1);
        int gold = UserData.UserGold;
        Play.LastHp();
        Play.Tap(good: true);
        // 4.5 s carries the death animation through to the treasure popup.
        string show = Play.Do("wait 4.5", "show");
        Assert.Contains("Popup_Treasure(Clone)/T_Head: " + Localization.Get("equipitemheader").Replace("##", Localization.Get("dragonpiece")), show);
        Assert.Contains("Popup_Treasure(Clone)/T_Info: 1 / 30", show);
        // 1,000,000 HP pays 100 * 5 gold.
        Assert.Equal(gold + 500, UserData.UserGold);
        Assert.True(UserData.Raid1Clear);

        show = Play.Do("send UI_Popup/Popup_Treasure(Clone)/BT_Back OnClick", "wait 0.1", "show");
        Assert.Contains("UI_Talk/T_Talk: " + Localization.Get("RaidEndment1").Split('&')[0], show);
        show = Play.Do("send GameManager OnSkip", "wait 0.1", "show");
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.Contains("Popup_RaidSuccess(Clone)/T_Info: " + Localization.Get("endRaid1Clearinfo1"), show);
        Assert.Contains("Popup_RaidSuccess(Clone)/T_Info2: " + Localization.Get("endRaidClearinfo2").Replace("##", "500"), show);
        // 1000 = the 500 paid on the kill plus the 500 the success popup reports for the first
        // clear.
        Assert.Contains("UI_Main/T_Gold: " + (gold + 1000).ToString("N0"), show);
        Play.Do("wait 1.5", "send UI_Popup/Popup_RaidSuccess(Clone)/BT_Ok OnClick", "wait 0.1");
        Assert.Null(GameObject.Find("UI_Popup/Popup_RaidSuccess(Clone)"));
        // Closing the success popup leaves no help situation pending on Main.
        Assert.Equal(HelpPopup.Situation.None, MainManager.situ);
        Assert.Equal(1, UserData.RaidDragonPiece);
        Play.NoException();
    }

    // ---- the rules they rest on ----

    [Fact]
    public void AnEntrySpendsOneTicketOfItsRaidAndNeitherTheHeroSwitchNorTheWayBackSpendsAgain() {
        string save = Boot();
        UserData.charInfo[1].own = Common.True;
        // Raid 2 is chosen so its own ticket, RaidTicket1, can be counted apart from raid 1's.
        Play.Do("send UI_Main/RaidMap OnRaid 2", "send " + Entry + "/BT_Start OnClick", "wait 1.6", "send GameManager OnSkip");
        Fall();
        Play.Do("send " + Over + "/Raid/BT_Raid OnClick", "wait 0.5");
        Fall();
        // Closing the game over popup at the second fall goes back to Main without a switch or a
        // purchase.
        Play.Do("send " + Over + " OnClose", "wait 0.1");
        Assert.Equal("Main", Application.loadedLevelName);
        Assert.False(RaidData.RaidBattle);
        Boot(save);
        // RaidTicket stays at 3, and RaidTicket1 has lost one for the entry, switch and return
        // together.
        Assert.Equal(3, UserData.RaidTicket);
        Assert.Equal(2, UserData.RaidTicket1);
        // A new entry spends once more: 2 becomes 1.
        Play.Do("send UI_Main/RaidMap OnRaid 2", "send " + Entry + "/BT_Start OnClick", "wait 0.1");
        Assert.Equal(1, UserData.RaidTicket1);
        Play.NoException();
    }

    [Fact]
    public void EachOwnedHeroTakesOverOnceTheMostExperiencedFirstAndTheFallenFirstHeroNever() {
        Boot();
        // Experience 30, 10 and 20 for heroes 1, 2 and 3 gives the takeover order 1, 3, 2.
        int[] exp = { 0, 30, 10, 20 };
        for (int hero = 1; hero < 4; hero++) {
            UserData.charInfo[hero].own = Common.True;
            UserData.charInfo[hero].exp = Lock.Encrypt(exp[hero].ToString());
        }
        Play.Do("send UI_Main/RaidMap OnRaid 1", "send " + Entry + "/BT_Start OnClick", "wait 1.6", "send GameManager OnSkip");
        // ready-- is read before it drops, so the falls show 3/4, 2/4 and 1/4 in turn.
        int ready = 3;
        foreach (int hero in new[] { 1, 3, 2 }) {
            Assert.Contains(Over + "/Raid/T_Info1: " + Localization.Get("raidgameover1").Replace("##", ready-- + "/4"), Fall());
            Play.Do("send " + Over + "/Raid/BT_Raid OnClick", "wait 0.5");
            Assert.Equal(hero, UserData.SelectCharacter);
        }
        // After all three switches, hero 0 is not offered again; the fourth fall goes to the
        // purchase offer.
        string show = Fall();
        Assert.Contains(Over + "/InAppRaid/", show);
        Assert.DoesNotContain(Over + "/Raid/", show);
        Play.NoException();
    }

    [Fact]
    public void AMissedBreathAndAHitXAreTheDragonsComboBreathAndNoOtherPieceComesMeanwhile() {
        ToRaid(1);
        Until(() => FireBreathEvent.Ing);
        // Nothing is tapped: no piece but the fire comes until the breath is out.
        Func<int> others = () => GameManager.instance.keyBoards.GetComponentsInChildren<KeyBoardControl>()
            .Count(p => p.type != KeyBoardManager.Type.FireBreath && p.type != KeyBoardManager.Type.FireBreathX);
        // The count of other pieces may only fall while the breath is out; hp keeps the hero's HP
        // from the frame before the Combo.
        int count = others(), hp = HeroHp;
        while (GameManager.instance.monster.spine.AnimationName != "Combo") {
            Assert.True(others() <= count);
            count = others();
            hp = HeroHp;
            Host.Wait(Host.Frame);
        }
        Assert.True(FireBreathEvent.Ing);
        // The breath takes 99999 HP at once and locks taps until it is over.
        Assert.Equal(hp - 99999, HeroHp);
        Assert.False(GameManager.touchEnable);
        // The breath shows its damage as ten numbers, then the dragon comes back.
        var numbers = new List<int>();
        var shown = new HashSet<string>();
        // A number counts as new when its label id and text were not seen the frame before, so
        // each shown number is collected once over the two seconds.
        for (float t = 0; t < 2; t += Host.Frame) {
            var now = new HashSet<string>(GameManager.instance.ui_hudtext.GetComponentsInChildren<UILabel>()
                .Where(l => l.color == new Color(220f / 255f, 0, 1)).Select(l => l.GetInstanceID() + ":" + l.text));
            numbers.AddRange(now.Except(shown).Select(n => int.Parse(n.Substring(n.IndexOf(':') + 1))));
            shown = now;
            Host.Wait(Host.Frame);
        }
        // Ten numbers that add up to the whole 99999 dealt.
        Assert.Equal(10, numbers.Count);
        Assert.Equal(99999, numbers.Sum());
        Assert.False(FireBreathEvent.Ing);
        Assert.True(GameManager.touchEnable);

        // The next breath comes after the interval. A bomb left on the lane, hit on a flame, burns
        // no flame; hitting the X breathes fire at once.
        Until(() => FireBreathEvent.Ing, 6.5f);
        // Stopping the spawner keeps the lane to the breath's pieces and the bomb placed below.
        KeyBoardManager.stop = true;
        int spawned = 0;
        // The breath flag is off only across the spawn call and is raised again before anything is
        // tapped.
        FireBreathEvent.Ing = false;
        Transform bomb = GameManager.instance.KeyBoardSpawnInit(ref spawned, KeyBoardManager.Type.NagativeBoom);
        FireBreathEvent.Ing = true;
        // The bomb is put where a flame is, so its blast would reach that flame.
        bomb.position = GameManager.instance.keyBoards.GetComponentsInChildren<KeyBoardControl>().First(p => p.type == KeyBoardManager.Type.FireBreath).transform.position;
        TapOn(KeyBoardManager.Type.NagativeBoom);
        Play.Do("wait 0.6");
        // All three flames survive the bomb.
        Assert.Equal(3, Pieces(KeyBoardManager.Type.FireBreath));
        KeyBoardManager.stop = false;
        // A tap on the X starts the Combo at once instead of waiting for the breath to run out.
        TapOn(KeyBoardManager.Type.FireBreathX);
        Assert.Equal("Combo", GameManager.instance.monster.spine.AnimationName);
        Play.Do("wait 0.6");
        // The Combo clears the flames from the lane.
        Assert.Equal(0, Pieces(KeyBoardManager.Type.FireBreath));

        // A raid left mid-breath leaves no breath behind: the Jin boss's lane, which starts with no
        // chapter start, fills.
        Play.Do("key Escape", "wait 0.1", "send UI_Popup/Popup_GameOption(Clone)/BT_Quit OnClick", "wait 0.1");
        // Chapter 11 with five artifacts opens the Jin boss popup from the chapter map.
        UserData.UserChapter = 11;
        UserData.ArtifactCount = 5;
        Play.Chapter(11);
        Play.Do("send UI_Popup/Popup_JinBoss(Clone)/BT_Fight OnClick", "wait 1.6", "send GameManager OnSkip");
        // Play.Tap throws if no piece comes under the bar in 20 s, so passing shows the lane
        // filled after the raid was left mid-breath.
        Play.Tap();
        Play.NoException();
    }

    [Fact]
    public void AfterTheTutorialTheFeverLastsTwoSecondsAndTapsAttackEvenInAuto() {
        ToRaid(1);
        // With the tutorial seen, the fever runs on its own timer, and auto is on to check taps
        // still attack.
        UserData.BreathTuto = true;
        UserData.Auto = true;
        // In auto the bar puts the fire out.
        Until(() => GameObject.Find("UI_Popup/Popup_Defenseless(Clone)"));
        Assert.True(FireBreathEvent.FeverTime);
        // The fever's length is measured in game time from the moment its popup is found.
        float start = Time.time;
        for (int i = 0; i < 3; i++) {
            // An empty lane makes sure the tap hits the dragon and not a piece.
            Until(() => KeyBoardManager.keyBoards.Count == 0);
            int hp = DragonHp;
            Host.Send("GameManager", "OnAttackButton");
            // Each fever tap takes 4 to 9 HP.
            Assert.InRange(hp - DragonHp, 4, 9);
        }
        Until(() => GameObject.Find("UI_Popup/Popup_Defenseless(Clone)") == null);
        // About two seconds from the popup's appearance to its close.
        Assert.InRange(Time.time - start, 1.95f, 2.1f);
        Play.Do("wait 0.1");
        Assert.False(FireBreathEvent.FeverTime || FireBreathEvent.Ing);
        Assert.True(GameManager.touchEnable);
        // Once the fever is over, a tap on an empty lane does no damage.
        Until(() => KeyBoardManager.keyBoards.Count == 0);
        int dragonHp = DragonHp;
        Host.Send("GameManager", "OnAttackButton");
        Assert.Equal(dragonHp, DragonHp);
        Play.NoException();
    }

    [Fact]
    public void TheSecondRaidPaysFivePiecesAndItsSuccessGoldOnlyOnceForItsFirstClear() {
        // Raid 2 is played twice to show which payments come on every clear and which only on the
        // first.
        ToRaid(2);
        int gold = UserData.UserGold;
        for (int clear = 1; clear <= 2; clear++) {
            if (clear == 2)
                Play.Do("send UI_Main/RaidMap OnRaid 2", "send " + Entry + "/BT_Start OnClick", "wait 1.6", "send GameManager OnSkip");
            Play.LastHp();
            Play.Tap(good: true);
            // Five pieces per clear: 5 after the first, 10 after the second.
            Assert.Contains("Popup_Treasure(Clone)/T_Info: " + 5 * clear + " / 30", Play.Do("wait 4.5", "show"));
            // 2,500,000 HP pays 250 * 5 gold; the first clear 1500 more on Main, once.
            gold += 1250;
            Assert.Equal(gold, UserData.UserGold);
            string show = Play.Do("send UI_Popup/Popup_Treasure(Clone)/BT_Back OnClick", "wait 0.1", "send GameManager OnSkip", "wait 0.1", "show");
            Assert.Equal("Main", Application.loadedLevelName);
            if (clear == 1) {
                gold += 1500;
                Assert.Contains("Popup_RaidSuccess(Clone)/T_Info2: " + Localization.Get("endRaidClearinfo2").Replace("##", "1500"), show);
                // Reloading Main after the OK shows that the success popup does not come back.
                Play.Do("wait 1.5", "send UI_Popup/Popup_RaidSuccess(Clone)/BT_Ok OnClick", "load Main");
            }
            // On the second clear no success popup opens, and the gold changes only by the kill's
            // payment.
            Assert.DoesNotContain("Popup_RaidSuccess", Play.Do("wait 0.1", "show"));
            Assert.Equal(gold, UserData.UserGold);
        }
        Assert.Equal(10, UserData.RaidDragonPiece);
        Play.NoException();
    }
}
