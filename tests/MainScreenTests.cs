/*
 * Drives the Main scene as a player would and checks both what it shows and what it saves. Each
 * test boots a save directory with Boot, acts by sending messages to UI object paths through
 * Host.Send or command strings through Play.Do, advances time with Host.Wait, then reads labels
 * and UserData. Saved state is checked by calling Boot again on the same directory and asserting
 * the values survived. xUnit disposes each test's instance, so Dispose clears the shared statics
 * and the receipt server variable before the next test runs.
 */
using System;
using System.Net;
using UnityEngine;
using Xunit;

/// <summary>
/// The Main scene's screens: heroes, limit overcome, store, gacha, artifacts, gold, help and event.
/// </summary>
public class MainScreenTests : IDisposable {

    /// <summary>
    /// Path prefix of the instantiated hero popup; tests append a child name such as Grid/3 or
    /// BT_Character to it.
    /// </summary>
    const string Hero = "UI_Popup/Popup_Character(Clone)/";

    /// <summary>
    /// Runs once after every test, because xUnit builds and disposes a new instance per test.
    /// </summary>
    public void Dispose() {
        ResetStatics();
        // Clears RECEIPT_SERVER_URL so no later test sees a receipt server address left by a test
        // that used one.
        Environment.SetEnvironmentVariable("RECEIPT_SERVER_URL", null);
        // Called after the resets, so if it throws, the next test still starts from reset statics.
        Play.NoException();
    }

    // A new process: the statics these screens change outside UserData (Play.Boot resets UserData's)
    // and the billing stand-in's callbacks and purchases begin afresh.
    static void ResetStatics() {
        MainManager.situ = HelpPopup.Situation.None;
        MainManager.ButtonSwitch = true;
        AndroidInAppPurchaseManager.TestReset();
    }

    /// <summary>
    /// With no directory a new save is made by Play.NewSave; passing the directory of an earlier
    /// Boot reloads that save, which is how the tests check persistence. ResetStatics runs first so
    /// the reload acts like a fresh process.
    /// </summary>
    static string Boot(string dir = null) {
        ResetStatics();
        dir = dir ?? Play.NewSave();
        Play.Boot(dir);
        return dir;
    }

    static GameObject Find(string path) { return GameObject.Find(path); }
    static string Text(string path) { return Find(path).GetComponent<UILabel>().text; }
    /// <summary>
    /// GameObject.Find returns only active objects, so a popup that was destroyed or deactivated
    /// counts as closed.
    /// </summary>
    static bool Open(string popup) { return Find("UI_Popup/" + popup + "(Clone)") != null; }
    /// <summary>
    /// The own flag is kept encrypted, so it is decoded before use.
    /// </summary>
    static bool Owned(int hero) { return UserData.EnctoDecBool(UserData.charInfo[hero].own); }
    static void Own(int hero) {
        UserData.charInfo[hero].own = Common.True;
        // Saving at once lets a later Boot on the same directory still see the hero as owned.
        UserData.ClassDataSave(UserData.charInfo, "charInfo");
    }

    // ---- jobs ----

    [Fact]
    public void HeroPopupBrowsesShowsInfoAndSelectsAnOwnedHero() {
        string dir = Boot();
        Own(2);
        // Opening the hero popup hides the main UI; with hero 0 selected on a new save it shows
        // Aric and a Selected button.
        Play.Do("popup Popup_Character");
        Assert.False(MainManager.instance.ui_main.activeSelf);
        Assert.Equal("Aric", Text(Hero + "SP_Tier/T_Name"));
        Assert.Equal("Selected", Text(Hero + "BT_Character/Label"));

        // Cell 3 is a hero not owned: it shows LV.300 and a buy button, and its combo info text is
        // gone again after 1.6 seconds.
        Host.Send(Hero + "Grid/3", "OnClick");
        Assert.Equal("LV.300", Text(Hero + "T_Level"));
        Assert.Equal(Localization.Get("tier2") + " " + Localization.Get("buy"), Text(Hero + "BT_Character/Label"));
        Host.Send(Hero + "SP_Combo/BT_Info", "OnClick");
        Assert.Equal(Localization.Get("characterskillpopup3"), Text(Hero + "SP_Info/Label"));
        Host.Wait(1.6f);
        Assert.Null(Find(Hero + "SP_Info"));

        // Hero 2, owned through Own, shows LV.1 and its base hp followed by a green bonus.
        Host.Send(Hero + "Grid/2", "OnClick");
        Assert.Equal("Corvin", Text(Hero + "SP_Tier/T_Name"));
        Assert.Equal("LV.1", Text(Hero + "T_Level"));
        Assert.StartsWith(UserData.GetHp(2) + " [00ff00](+", Text(Hero + "Info/SP_Hp/T_Text"));
        // Selecting an owned hero closes the popup, brings back the main UI and its background
        // effect, and swaps the main character's skeleton to Char2.
        Host.Send(Hero + "BT_Character", "OnClick");
        Assert.False(Open("Popup_Character"));
        Assert.True(MainManager.instance.ui_main.activeSelf);
        Assert.NotNull(MainManager.instance.BgEffect);
        Assert.EndsWith("Char2", MainManager.instance.mainCharacter.GetComponent<SkeletonAnimation>().skeletonDataAsset.name);

        // Rebooting the same save proves the selection was stored.
        Boot(dir);
        Assert.Equal(2, UserData.SelectCharacter);
        Assert.EndsWith("Char2", MainManager.instance.mainCharacter.GetComponent<SkeletonAnimation>().skeletonDataAsset.name);
        Play.Do("popup Popup_Character");
        Assert.Equal("Corvin", Text(Hero + "SP_Tier/T_Name"));
        // With hero 2 selected, cell 15 shows Aric, while under hero 0 cell 3 showed hero 3, so
        // cells count from the selected hero rather than from hero 0.
        Host.Send(Hero + "Grid/15", "OnClick");
        Assert.Equal("Aric", Text(Hero + "SP_Tier/T_Name"));
        Host.Send(Hero + "BT_Back", "OnClick");
        Assert.False(Open("Popup_Character"));

        // With the last hero selected, the cells after its own wrap round to the first heroes.
        Own(16);
        UserData.SelectCharacter = 16;
        Play.Do("popup Popup_Character");
        Assert.Equal("Aric", Text(Hero + "Grid/1/T_Name"));
    }

    [Fact]
    public void LimitOvercomeSpendsGoldRaisesAStatAndSaves() {
        string dir = Boot();
        // A fixed seed makes the randomly raised stat repeatable.
        UnityEngine.Random.seed = 7;
        Play.Do("popup Popup_Character");
        // BT_Upgrade switches the popup to overcome mode, where the main button shows the price,
        // 100G with no overcomes yet.
        Host.Send(Hero + "BT_Upgrade", "OnClick");
        Assert.Equal("100G", Text(Hero + "BT_Character/Label"));
        Host.Send(Hero + "BT_Character", "OnClick");
        // Gold starts at 499 on a new save, so one overcome leaves 399.
        Assert.Equal("399", Text(Hero + "T_Gold"));
        Host.Wait(1.5f);
        LimitOverCome o = UserData.charInfo[0].overcome;
        Assert.Equal(1, o.TotalOverComeCount());
        Assert.Equal("+1", Text(Hero + "Grid/0/T_OverCome"));
        // Once the effect ends the price rises to 150G, 100 plus 50 for the one overcome, and the
        // summed bonus of all five stats appears on screen.
        Host.Wait(3f);
        Assert.Equal("150G", Text(Hero + "BT_Character/Label"));
        Assert.Contains("(+" + (o.Atk() + o.Hp() + o.Cri() + o.Cp() + o.Evs()) + ")", Host.Show());

        // After a reboot the spent gold and the overcome count are still there.
        Boot(dir);
        Assert.Equal(399, UserData.UserGold);
        Assert.Equal(1, UserData.charInfo[0].overcome.TotalOverComeCount());
    }

    [Fact]
    public void StoreAnswersUnpaidAndGrantsNothing() {
        Boot();
        Play.Do("popup Popup_Character");
        Host.Send(Hero + "Grid/3", "OnClick");
        Find(Hero + "BT_Character").SendMessage("OnClick");
        // The loading popup covers the wait for the billing answer; 0.2 seconds later the unpaid
        // answer has closed it, granted nothing and enabled the buttons again.
        Assert.True(Open("Popup_Loading"));
        Host.Wait(0.2f);
        // The product asked for is combo_character_03, the one behind hero 3's buy button.
        Assert.Contains("purchase(combo_character_03)", AndroidInAppPurchaseManager.Calls);
        Assert.False(Open("Popup_Loading"));
        Assert.False(Owned(3));
        Assert.True(MainManager.ButtonSwitch);
        Assert.EndsWith(Localization.Get("buy"), Text(Hero + "BT_Character/Label"));
    }

    [Fact]
    public void StoreGrantsAndSavesWhatIsPaidOrRestored() {
        // The using block disposes the receipt server when the test ends, even on failure.
        using (HttpListener server = Play.ReceiptServer()) {
            string dir = Boot();
            Play.Do("popup Popup_Character");
            Host.Send(Hero + "Grid/3", "OnClick");
            // Makes AndroidInAppPurchaseManager report the next purchase as paid.
            AndroidInAppPurchaseManager.TestPaysNextPurchase = true;
            Host.Send(Hero + "BT_Character", "OnClick");
            // The grant does not arrive within the click, so Play.Until waits for it instead of a
            // fixed delay.
            Play.Until(() => Owned(3));
            Assert.True(Owned(3));
            Assert.Equal("Select", Text(Hero + "BT_Character/Label"));
            Host.Send(Hero + "BT_Back", "OnClick");

            Play.Do("popup Popup_Gold");
            AndroidInAppPurchaseManager.TestPaysNextPurchase = true;
            Host.Send("UI_Popup/Popup_Gold(Clone)/BT_InApp", "OnClick");
            Play.Until(() => UserData.UserGold > 499);
            // The gold product adds 5000 to the 499 start, and the main label shows it with the
            // thousands separators of the N0 format.
            Assert.Equal(5499, UserData.UserGold);
            Assert.Equal(5499.ToString("N0"), Text("UI_Main/T_Gold"));
            Assert.False(Open("Popup_Gold"));

            // Products marked owned before Restore are granted as if bought: combo_event_02 and
            // combo_auto_01 set EquipBonus and InAppAuto after the reboot, while ExpBonus, never
            // restored, stays false.
            AndroidInAppPurchaseManager.TestAddOwned("combo_event_02");
            AndroidInAppPurchaseManager.TestAddOwned("combo_auto_01");
            ShopManager.Instance.Restore();
            Host.Wait(0.1f);

            Boot(dir);
            Assert.True(Owned(3));
            Assert.Equal(5499, UserData.UserGold);
            Assert.True(UserData.inapplist.EquipBonus);
            Assert.True(UserData.InAppAuto);
            Assert.False(UserData.inapplist.ExpBonus);
        }
    }

    [Fact]
    public void GachaGivesANewHeroThenLevelsAnOwnedOneToTheStatPick() {
        string dir = Boot();
        // Seed 3 fixes which hero the draw picks.
        UnityEngine.Random.seed = 3;
        Play.Do("send UI_Main/BT_Gacha OnClick");
        // A new save's 499 gold is too little for a draw, so only a message appears.
        Assert.Equal(Localization.Get("notenoughgold"), Text("UI_Popup/Popup_Message(Clone)/T_Message"));
        Assert.False(Open("Popup_Gacha"));
        UserData.UserGold = 600;
        // With 600 gold two clicks run a single draw: gold falls by 500 once and only one
        // GachaControl exists.
        Play.Do("send UI_Main/BT_Gacha OnClick", "send UI_Main/BT_Gacha OnClick");
        Assert.Equal("100", Text("UI_Main/T_Gold"));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<GachaControl>());
        Host.Wait(7f);
        Assert.True(MainManager.ButtonSwitch);
        Assert.Equal(100, UserData.UserGold);
        Assert.False(Open("Popup_Gacha"));
        // GachaControl.select holds the drawn hero encrypted; with only hero 0 owned the draw here
        // is hero 1 or 2, now owned and shown as new.
        int hero = UserData.EncToDecInt(GachaControl.select);
        Assert.True(hero == 1 || hero == 2);
        Assert.True(Owned(hero));
        Assert.Equal(Localization.Get("characternew"), Text("UI_Popup/Popup_SoloCharacter(Clone)/T_BottomNew"));
        Host.Send("UI_Popup/Popup_SoloCharacter(Clone)/BT_Ok", "OnClick");
        Assert.False(Open("Popup_SoloCharacter"));

        Boot(dir);
        // The first draw's count was saved.
        Assert.Equal(1, UserData.GachaCount);
        // With heroes 1 and 2 owned and GachaCount 2, opening the gacha popup directly draws an
        // owned hero, which levels up to LV.2 instead of joining.
        Own(1);
        Own(2);
        UserData.GachaCount = 2;
        Play.Do("popup Popup_Gacha");
        Host.Wait(2.1f);
        Host.Send("UI_Popup/Popup_Gacha(Clone)/Click", "OnClick");
        hero = UserData.EncToDecInt(GachaControl.select);
        Assert.Equal("LV.2", Text("UI_Popup/Popup_SoloCharacter(Clone)/T_Level"));
        Assert.Equal(Localization.Get("characterlevelup"), Text("UI_Popup/Popup_SoloCharacter(Clone)/T_BottomNew"));
        Host.Wait(0.6f);
        Host.Send("UI_Popup/Popup_SoloCharacter(Clone)/BT_Ok", "OnClick");
        // Choosing hp in the stat popup closes both popups; after a reboot the count is 3, the
        // drawn hero's level is 2 and its hp is 3.
        Host.Send("UI_Popup/Popup_Stat(Clone)", "OnHp");
        Host.Wait(0.1f);
        Assert.False(Open("Popup_Stat"));
        Assert.False(Open("Popup_SoloCharacter"));

        Boot(dir);
        Assert.Equal(3, UserData.GachaCount);
        Assert.Equal(2, UserData.UserLevelExpDemandExp(hero)[0]);
        Assert.Equal(3, UserData.EncToDecInt(UserData.charInfo[hero].hp));
    }

    [Fact]
    public void ArtifactsShowUnlockedOpenTheirPopupAndCongratulate() {
        string dir = Boot();
        // A new save shows the fight button.
        Assert.True(Find("UI_Main/BT_Fight").activeSelf);
        // With ArtifactCount 2 the reboot hides the fight button and unlocks slot 1 only; slot 2
        // keeps its lock.
        UserData.ArtifactCount = 2;
        Boot(dir);
        Assert.Null(Find("UI_Main/BT_Fight"));
        Assert.Null(Find("UI_Main/Artifact/Slot1/SP_Lock"));
        Assert.NotNull(Find("UI_Main/Artifact/Slot2/SP_Lock"));
        Host.Send("UI_Main/Artifact/Slot1", "OnClick");
        Assert.Equal(Localization.Get("artifactname1"), Text("UI_Popup/Popup_Artifact(Clone)/T_Head"));
        Assert.Equal("Ati02", Find("UI_Popup/Popup_Artifact(Clone)/SP_Artifact").GetComponent<UISprite>().spriteName);
        Host.Send("UI_Popup/Popup_Artifact(Clone)/BT_Close", "OnClick");

        // The congratulation popup is built by hand to test its artifact view; its OK leads on to
        // a help popup.
        Common.PopupCreate("Popup_Congratulation").GetComponent<CongratulationPopup>().Init(CongratulationPopup.Type.Artifact);
        Assert.Equal(Localization.Get("artifactname1"), Text("UI_Popup/Popup_Congratulation(Clone)/Artifact/T_Name"));
        Assert.Contains("3", Text("UI_Popup/Popup_Congratulation(Clone)/Artifact/T_Advice"));
        Host.Send("UI_Popup/Popup_Congratulation(Clone)/BT_Ok", "OnClick");
        Assert.Equal(Localization.Get("endLose1header"), Text("UI_Popup/Popup_Help(Clone)/T_Head"));
        Host.Send("UI_Popup/Popup_Help(Clone)/BT_Ok", "OnClick");
        Assert.False(Open("Popup_Help"));
    }

    [Fact]
    public void GoldPopupAsksTheStoreAndHidesTheAdButton() {
        Boot();
        Play.Do("popup Popup_Gold");
        Assert.Null(Find("UI_Popup/Popup_Gold(Clone)/BT_Ad"));
        Host.Send("UI_Popup/Popup_Gold(Clone)/BT_InApp", "OnClick");
        // The purchase is asked for but, without TestPaysNextPurchase, not paid, so gold stays at
        // 499.
        Host.Wait(0.2f);
        Assert.Contains("purchase(combo_gold_01)", AndroidInAppPurchaseManager.Calls);
        Assert.Equal(499, UserData.UserGold);
        Host.Send("UI_Popup/Popup_Gold(Clone)/BT_Close", "OnClick");
        Assert.False(Open("Popup_Gold"));
    }

    [Fact]
    public void AfterJinsWinAnotherHeroIsDrawnFreePlayedAndTheNextArtifactShown() {
        Boot();
        // BossEvent with situation Lose makes reloading Main open the lose help popup.
        UserData.BossEvent = true;
        MainManager.situ = HelpPopup.Situation.Lose;
        Play.Do("load Main", "wait 0.1");
        Assert.Equal(Localization.Get("endLoseheader"), Text("UI_Popup/Popup_Help(Clone)/T_Head"));
        // Its OK clears the situation and opens the hero popup with an abyssrest button; 2.1
        // seconds later a help popup offers another hero instead of the event popup.
        Host.Send("UI_Popup/Popup_Help(Clone)/BT_Ok", "OnClick");
        Assert.Equal(HelpPopup.Situation.None, MainManager.situ);
        Assert.Equal(Localization.Get("abyssrest"), Text(Hero + "BT_Character/Label"));
        Host.Wait(2.1f);
        Assert.False(Open("Popup_Event"));
        Assert.Equal(Localization.Get("endAnotherCharacterPlayheader"), Text("UI_Popup/Popup_Help(Clone)/T_Head"));

        // Its OK starts a gacha draw that costs no gold, selects the drawn hero and shows the next
        // artifact.
        Host.Send("UI_Popup/Popup_Help(Clone)/BT_Ok", "OnClick");
        Assert.True(Open("Popup_Gacha"));
        Host.Wait(7f);
        int hero = UserData.EncToDecInt(GachaControl.select);
        Host.Send("UI_Popup/Popup_SoloCharacter(Clone)/BT_Ok", "OnClick");
        Assert.Equal(499, UserData.UserGold);
        Assert.Equal(hero, UserData.SelectCharacter);
        Assert.False(Open("Popup_Character"));
        Assert.False(Open("Popup_SoloCharacter"));
        Assert.Equal(HelpPopup.Situation.None, MainManager.situ);
        Assert.Equal(Localization.Get("nextartifact"), Text("UI_Popup/Popup_Congratulation(Clone)/Artifact/T_Head"));
        Assert.EndsWith("Char" + hero, MainManager.instance.mainCharacter.GetComponent<SkeletonAnimation>().skeletonDataAsset.name);
    }

    [Fact]
    public void AnotherHerosTurnWhoseDrawIsAStoneEndsWithItsHeroPopup() {
        Boot();
        Own(1);
        UserData.BossEvent = true;
        MainManager.situ = HelpPopup.Situation.Lose;
        Play.Do("load Main", "wait 0.1");
        Host.Send("UI_Popup/Popup_Help(Clone)/BT_Ok", "OnClick");
        Host.Wait(2.1f);
        // With every gachaPB entry after index 0 set to an encrypted 0 and GachaCount 5, this draw
        // ends in a stone popup; closing it leaves the hero popup, where hero 1 is chosen.
        for (int i = 1; i < UserData.gachaPB.Length; i++)
            UserData.gachaPB[i] = Lock.Encrypt("0");
        UserData.GachaCount = 5;
        Host.Send("UI_Popup/Popup_Help(Clone)/BT_Ok", "OnClick");
        Host.Wait(7f);
        Host.Send("UI_Popup/Popup_GachaStone(Clone)/BT_Ok", "OnClick");
        Host.Send(Hero + "Grid/1", "OnClick");
        Host.Send(Hero + "BT_Character", "OnClick");
        Assert.Equal(1, UserData.SelectCharacter);
        Assert.Equal(Localization.Get("nextartifact"), Text("UI_Popup/Popup_Congratulation(Clone)/Artifact/T_Head"));

        Host.Send("UI_Popup/Popup_Congratulation(Clone)/BT_Ok", "OnClick");
        // After the congratulation closes, a normal draw at GachaCount 2 with 500 gold ends with
        // hero 2 owned.
        UserData.UserGold = 500;
        UserData.GachaCount = 2;
        Play.Do("send UI_Main/BT_Gacha OnClick");
        Host.Wait(7f);
        Host.Send("UI_Popup/Popup_SoloCharacter(Clone)/BT_Ok", "OnClick");
        Assert.False(Open("Popup_SoloCharacter"));
        Assert.True(Owned(2));
    }

    // ---- rules ----

    [Fact]
    public void OvercomeCostsOneHundredPlusFiftyPerOvercomeAndOnlyForAnOwnedHero() {
        // From 400 gold two overcomes cost 100 then 150; the third would cost 200, more than the
        // 150 left, so it shows notenoughgold and changes neither gold nor count.
        Boot();
        UserData.UserGold = 400;
        Play.Do("popup Popup_Character");
        Host.Send(Hero + "BT_Upgrade", "OnClick");
        Host.Send(Hero + "BT_Character", "OnClick");
        Host.Wait(4f);
        Assert.Equal(300, UserData.UserGold);
        Host.Send(Hero + "BT_Character", "OnClick");
        Host.Wait(4f);
        Assert.Equal(150, UserData.UserGold);
        Host.Send(Hero + "BT_Character", "OnClick");
        Assert.Equal(Localization.Get("notenoughgold"), Text("UI_Popup/Popup_Message(Clone)/T_Message"));
        Host.Wait(2f);
        Assert.Equal(150, UserData.UserGold);
        Assert.Equal(2, UserData.charInfo[0].overcome.TotalOverComeCount());

        UserData.UserGold = 5000;
        // Hero 4 is not owned, so overcome is refused with a message and no gold is spent.
        Host.Send(Hero + "Grid/4", "OnClick");
        Assert.Equal(Localization.Get("notovercome"), Text(Hero + "BT_Character/Label"));
        Host.Send(Hero + "BT_Character", "OnClick");
        Host.Wait(1f);
        Assert.Equal(Localization.Get("notforsalepopup2"), Text("UI_Popup/Popup_Message(Clone)/T_Message"));
        Assert.Equal(5000, UserData.UserGold);
        Assert.Equal(0, UserData.charInfo[4].overcome.TotalOverComeCount());
    }

    [Fact]
    public void AHeroNotOwnedIsNotSelectedAndFifteenAndSixteenAreNotForSale() {
        Boot();
        Play.Do("popup Popup_Character");
        // Heroes 15 and 16 show a notbuy label and each answers with its own info message; no
        // purchase reaches the store and the selection stays at hero 0.
        foreach (int hero in new[] { 15, 16 }) {
            Host.Send(Hero + "Grid/" + hero, "OnClick");
            Assert.Equal(Localization.Get("notbuy"), Text(Hero + "BT_Character/Label"));
            Host.Send(Hero + "BT_Character", "OnClick");
            Assert.Equal(Localization.Get(hero == 16 ? "notforsalepopup1" : "notforsalepopup"), Text(Hero + "SP_Info/Label"));
        }
        Host.Wait(0.2f);
        Assert.DoesNotContain(AndroidInAppPurchaseManager.Calls, c => c.StartsWith("purchase"));
        Assert.Equal(0, UserData.SelectCharacter);
    }

    [Fact]
    public void GachaNeverGivesAnOwnedMaxLevelHero() {
        Boot();
        // Heroes 1 to 14 are owned, each given the same exp value.
        for (int i = 1; i < 15; i++) {
            Own(i);
            UserData.charInfo[i].exp = Lock.Encrypt("7865858");
        }
        UserData.GachaCount = 3;
        // Each of five skipped draws ends in a stone popup instead of a hero popup and raises the
        // equipment's MinAtk by 3 or its Hp by 30.
        for (int draw = 0; draw < 5; draw++) {
            int atk = UserData.equipItem.MinAtk(false), hp = UserData.equipItem.Hp(false);
            Play.Do("popup Popup_Gacha");
            Host.Send("UI_Popup/Popup_Gacha(Clone)", "Skip");
            Assert.False(Open("Popup_SoloCharacter"));
            Assert.Equal(Localization.Get("gachastoneheader"), Text("UI_Popup/Popup_GachaStone(Clone)/T_Head"));
            Assert.True(UserData.equipItem.MinAtk(false) == atk + 3 || UserData.equipItem.Hp(false) == hp + 30);
            Host.Send("UI_Popup/Popup_GachaStone(Clone)/BT_Ok", "OnClick");
        }
        // No hero's exp changed, and GachaCount rose by one per draw, from 3 to 8.
        for (int i = 1; i < 15; i++)
            Assert.Equal(7865858, UserData.EncToDecInt(UserData.charInfo[i].exp));
        Assert.Equal(8, UserData.GachaCount);
    }
}
