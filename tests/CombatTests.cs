using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using T = KeyBoardManager.Type;

/// <summary>
/// Combat, played through the example's Game scene: the special and boss pieces, the combo skill,
/// auto battle, the power stone and treasure drops, the first-time and level-up tutorials; then the
/// rules they rest on (the boom and hole ranges, the piece counts).
/// </summary>
public class CombatTests : IDisposable {

    // What these jobs change outside UserData (Play.Boot resets UserData's values).
    public void Dispose() {
        GameManager.powerSkill = Common.False;
        AndroidInAppPurchaseManager.TestReset();
        Environment.SetEnvironmentVariable("RECEIPT_SERVER_URL", null);
    }

    static void WaitFor(Func<bool> done, float seconds = 60) {
        for (float t = 0; !done(); t += Host.Frame) {
            Assert.True(t < seconds, "timed out");
            Host.Wait(Host.Frame);
        }
    }

    static KeyBoardControl[] Pieces { get { return GameManager.instance.keyBoards.GetComponentsInChildren<KeyBoardControl>(); } }
    static bool Dying(KeyBoardControl k) { return k.GetComponent<tk2dSprite>().SortingOrder == 49; }

    // Chapter 1 stage 1 with this hero after the Start talk, with only the given piece flags on (0-14:
    // MonsterTypeDB columns 4-18), the hero strong enough (HP stat level 100) to let the pieces come
    // and the monster lasting.
    static void Lane(int hero, params int[] flags) {
        Play.Boot();
        UserData.TutoClear = true;
        UserData.SelectCharacter = hero;
        UserData.charInfo[hero].hp = Lock.Encrypt("100");
        UnityEngine.Random.seed = 1;
        Play.Chapter(1);
        Play.Do("wait 1.6");
        for (int i = 0; i < 15; i++)
            MonsterData.keyBoardEnableByStage[i] = Array.IndexOf(flags, i) >= 0;
        Play.Do("send GameManager OnSkip", "wait 0.1");
        GameManager.instance.monster.currentHp = Lock.Encrypt("1000000");
    }

    // Waits until the piece a tap would hit (the highest type under the bar) is of this type (and ok),
    // and gives it.
    static KeyBoardControl Under(T type, Func<KeyBoardControl, bool> ok = null) {
        KeyBoardControl top = null;
        WaitFor(() => GameManager.touchEnable && (top = KeyBoardManager.keyBoards.Select(p => p.GetComponent<KeyBoardControl>()).OrderBy(k => k.type).LastOrDefault())
            && top.type == type && (ok == null || ok(top)), 120);
        return top;
    }

    static float Step(KeyBoardControl k) {
        float x = k.transform.position.x;
        Host.Wait(Host.Frame);
        return x - k.transform.position.x;
    }

    static void Tap() { Host.Send("GameManager", "OnAttackButton"); }
    static List<GameObject> Range(KeyBoardControl k) { return (k.type == T.NagativeHole ? k.holerange : k.boomrange).GetComponent<HoleRangeControl>().KeyBoard; }

    [Fact]
    public void SpecialPiecesHitWithTheAttackTap() {
        Lane(0, 1, 2, 3, 4, 5, 6);
        // Boom: the non-boss pieces in its range go, the others stay.
        KeyBoardControl boom = Under(T.NagativeBoom, k => Range(k).Count > 0);
        List<GameObject> range = Range(boom).ToList();
        Tap();
        foreach (KeyBoardControl k in Pieces)
            Assert.Equal(k == boom || range.Contains(k.gameObject), Dying(k));
        Assert.Contains(": " + Localization.Get("BLOCK"), Play.Do("show"));
        Assert.Equal("Defense", GameManager.instance.character.spine.AnimationName);

        // Hole: the pieces in its range are pulled to it.
        KeyBoardControl hole = Under(T.NagativeHole, k => Range(k).Count > 0);
        float x = hole.transform.position.x;
        range = Range(hole).ToList();
        Play.Do("send GameManager OnAttackButton", "wait 0.3");
        foreach (GameObject k in range)
            Assert.Equal(x, k.transform.position.x, 1);

        // Scrap: two bad pieces knocked 0.2 apart.
        KeyBoardControl scrap = Under(T.NagativeScrap);
        KeyBoardControl[] bad = Pieces.Where(k => k.type == T.NagativeBad).ToArray();
        Play.Do("send GameManager OnAttackButton", "wait 0.3");
        KeyBoardControl[] split = Pieces.Where(k => k.type == T.NagativeBad && !bad.Contains(k)).OrderBy(k => k.transform.position.x).ToArray();
        Assert.Equal(2, split.Length);
        Assert.Equal(0.2f, split[1].transform.position.x - split[0].transform.position.x, 2);

        // Fire (a raid piece): up to two good pieces go.
        GameManager.instance.KeyBoardSpawnInit(ref KeyBoardManager.totalFireCount, T.NagativeFire);
        Under(T.NagativeFire, k => Pieces.Count(p => p.type <= T.Good && !Dying(p)) > 2);
        KeyBoardControl[] good = Pieces.Where(k => k.type <= T.Good && !Dying(k)).ToArray();
        Tap();
        Assert.Equal(2, good.Count(Dying));

        // Shield takes three hits, Fast Shield two and is knocked back; the sprite steps down and no
        // good piece comes while they hold.
        foreach (T type in new[] { T.NagativeShield, T.NagativeFastShield }) {
            KeyBoardControl shield = Under(type);
            for (int hp = type == T.NagativeShield ? 2 : 1; hp > 0; hp--) {
                int positive = KeyBoardManager.totalPositiveCount;
                x = shield.transform.position.x;
                Tap();
                Assert.Equal(positive, KeyBoardManager.totalPositiveCount);
                Host.Wait(0.3f);
                Assert.Equal("KeyBoard_" + type + hp, shield.GetComponent<tk2dSprite>().spriteName);
                Assert.Equal(type == T.NagativeShield ? -0.03f : 0.14f, shield.transform.position.x - x, 1);
                Under(type, k => k == shield);
            }
            Tap();
            Assert.True(Dying(shield));
        }

        // Fast and Fast Shield pieces speed up as they slide (Scrap ones do not).
        foreach (T type in new[] { T.NagativeFast, T.NagativeFastShield, T.NagativeScrap }) {
            KeyBoardControl k = null;
            WaitFor(() => k = Pieces.FirstOrDefault(p => p.type == type && p.transform.position.x > 0.4f && !Dying(p)));
            float first = Step(k);
            Host.Wait(1);
            Assert.Equal(type != T.NagativeScrap, Step(k) > first + 0.0005f);
        }
    }

    [Fact]
    public void BossPiecesComeOneAtATimeAfterTheDelayAndDoTheirPart() {
        Lane(0, 0, 7, 8, 9, 10, 11, 12, 13, 14);
        Host.Wait(1);
        Assert.DoesNotContain(Pieces, k => k.type > T.NagativeBoom);
        GameManager gm = GameManager.instance;
        foreach (T type in Enum.GetValues(typeof(T)).Cast<T>().Where(t => t > T.NagativeBoom)) {
            KeyBoardControl boss = Under(type, k => type != T.NagativeBossTwoFace || k.GetComponent<TwoFaceKeyBoardControl>().Face);
            float x = boss.transform.position.x;
            int heroHp = UserData.EncToDecInt(gm.character.currentHp), combo = UserData.EncToDecInt(GameManager.combo);
            List<GameObject> range = Range(boss).Where(p => !p.name.Contains("Boss")).ToList();
            gm.OnAttackButton();
            string show = Play.Do("show");
            // Blocked (the combo rises), but the bad face of Two Face hurts the hero.
            Assert.Equal(type == T.NagativeBossTwoFace ? 0 : combo + 1, UserData.EncToDecInt(GameManager.combo));
            Assert.InRange(boss.hp, 999990, 999999);
            Assert.False(Dying(boss));
            if (type.ToString().EndsWith("HardShield")) {
                Assert.Equal("KeyBoard_" + type, boss.GetComponent<tk2dSprite>().spriteName);
            } else if (type == T.NagativeBossBarTeleport) {
                Assert.Contains(": " + Localization.Get("WARP"), show);
                Assert.InRange(Math.Abs(gm.bar.transform.position.x), 0.45f, 0.48f);
            } else if (type == T.NagativeBossTwoFace) {
                Assert.True(UserData.EncToDecInt(gm.character.currentHp) < heroHp);
            } else if (type == T.NagativeBossArrange) {
                float speed = boss.Speed;
                Assert.Equal("NagativeBossArrange2", boss.name);
                Under(type, k => k == boss);
                Tap();
                Assert.Equal("NagativeBossArrange1", boss.name);
                Assert.Equal(speed / 4, boss.Speed, 4);
            } else if (type == T.NagativeBossSilent) {
                Assert.Contains(": " + Localization.Get("SILENCE"), show);
                GameManager.combo = Lock.Encrypt("5");
                Host.Send("GameManager", "OnSkill");
                Assert.Equal(5, UserData.EncToDecInt(GameManager.combo));
                Assert.Equal("Icon_Silent", gm.bt_skill.transform.Find("Sprite").GetComponent<UISprite>().spriteName);
                Host.Wait(1);
                Assert.Equal("Icon_Skill", gm.bt_skill.transform.Find("Sprite").GetComponent<UISprite>().spriteName);
            } else if (type == T.NagativeBossVeryBoom) {
                Assert.All(range, p => Assert.True(Dying(p.GetComponent<KeyBoardControl>())));
            } else if (type == T.NagativeBossSlow) {
                Assert.Contains(": " + Localization.Get("SLOW"), show);
                Assert.Equal(0.5f, GameManager.slow);
                Assert.Equal(gm.bar.transform, gm.snowEffect.parent);
                Host.Wait(2);
                Assert.False(gm.snowEffect.gameObject.activeSelf);
                Host.Wait(1.1f);
                Assert.Equal(1f, GameManager.slow);
            }
        }
        // A boss piece at the end makes the monster's powerful hit (150%), shown as a hit taken hard.
        UILabel hit = null;
        WaitFor(() => hit = gm.ui_hudtext.GetComponentsInChildren<UILabel>().FirstOrDefault(l => l.color == new Color(220f / 255f, 0, 1)));
        Assert.InRange(int.Parse(hit.text), 16, 24);

        // Silenced as the game is left: the raid, which starts with no chapter start, is not.
        Lane(0, 12);
        Under(T.NagativeBossSilent);
        Tap();
        Play.Do("key Escape", "wait 0.1", "send UI_Popup/Popup_GameOption(Clone)/BT_Quit OnClick", "wait 0.1",
            "send UI_Main/RaidMap OnRaid 1", "send UI_Popup/Popup_Raid(Clone)/BT_Start OnClick", "wait 1.6", "send GameManager OnSkip");
        WaitFor(() => GameManager.touchEnable);
        Skill(5);
        Assert.Equal(0, Combo);
        Play.NoException();
    }

    static int Combo { get { return UserData.EncToDecInt(GameManager.combo); } }
    static int MonsterHp { get { return UserData.EncToDecInt(GameManager.instance.monster.currentHp); } }

    // The skill numbers that come up in the next seconds, each with its time (Time.time).
    UILabel[] shown = new UILabel[0];
    List<(float t, int n)> SkillNumbers(float seconds) {
        List<(float, int)> seen = new List<(float, int)>();
        for (float t = 0; t < seconds; t += Host.Frame) {
            Host.Wait(Host.Frame);
            UILabel[] now = GameManager.instance.ui_hudtext.GetComponentsInChildren<UILabel>().Where(l => l.color == Color.cyan).ToArray();
            seen.AddRange(now.Except(shown).Select(l => (Time.time, int.Parse(l.text))));
            shown = now;
        }
        return seen;
    }

    [Fact]
    public void TheComboSkillHitsInTwoBurstsKnocksPiecesBackAndResetsTheCombo() {
        Lane(0, 0);
        GameManager gm = GameManager.instance;
        while (Combo != 4)
            Play.Tap();
        // Below combo 5 the skill button is an attack tap.
        WaitFor(() => KeyBoardManager.keyBoards.Count > 0 && KeyBoardManager.keyBoards.All(p => p.tag == "KeyBoard"));
        Host.Send("GameManager", "OnSkill");
        Assert.Equal(5, Combo);
        Assert.StartsWith("Attack_", gm.character.spine.AnimationName);

        for (int power = 0; power < 2; power++) {
            while (Combo < (power == 0 ? 5 : 10))
                Play.Tap();
            int hp = MonsterHp;
            KeyBoardControl[] bad = Pieces.Where(k => k.type == T.NagativeBad && !Dying(k)).ToArray();
            float[] x = bad.Select(k => k.transform.position.x).ToArray();
            Host.Send("GameManager", "OnSkill");
            Assert.Equal("Combo", gm.character.spine.AnimationName);
            Assert.Equal(power == 1, UserData.EnctoDecBool(GameManager.powerSkill));
            int damage = hp - MonsterHp;
            // The lane pauses until the second burst (Effect_1, 0.8 s into the clip).
            Assert.False(GameManager.touchEnable);
            float start = Time.time;
            List<(float t, int n)> numbers = SkillNumbers(0.7f);
            Assert.Equal(x, bad.Select(k => k.transform.position.x).ToArray());
            numbers.AddRange(SkillNumbers(0.9f));
            Assert.Equal(new[] { 0.4f, 0.6f, 0.8f, 1f, 1.2f }, numbers.Select(s => (float)Math.Round(s.t - start, 1)).ToArray());
            Assert.Equal(damage, numbers.Sum(s => s.n));
            Assert.Equal(0, Combo);
            Assert.True(GameManager.touchEnable);
            Assert.False(KeyBoardManager.stop);
            Assert.False(UserData.EnctoDecBool(GameManager.powerSkill));
            for (int i = 0; i < bad.Length; i++)
                Assert.True(Dying(bad[i]) || bad[i].transform.position.x > x[i]);
        }
        Play.NoException();
    }

    static int HeroHp { get { return UserData.EncToDecInt(GameManager.instance.character.currentHp); } }

    // The skill at this combo, run to the second burst (Effect_1).
    static void Skill(int combo) {
        WaitFor(() => GameManager.instance.character.spine.AnimationName != "Combo");
        GameManager.combo = Lock.Encrypt(combo.ToString());
        Host.Send("GameManager", "OnSkill");
        Host.Wait(0.8f);
    }

    [Fact]
    public void EachSkillTypeDoesItsPart() {
        // Hero 1, Heal: heals, or at full HP gives a shield for five seconds that takes the hits.
        Lane(1, 0);
        // Its 1% evasion would let the hit below miss the shield now and then.
        UserData.characterAttribute[1][6] = "0";
        CharacterControl hero = GameManager.instance.character;
        int max = UserData.GetHp();
        hero.currentHp = Lock.Encrypt("10");
        int monsterHp = MonsterHp;
        Skill(10);
        Assert.Equal(monsterHp, MonsterHp);
        Assert.Equal(10 + CharacterControl.heal, HeroHp);
        hero.HpMax();
        Skill(25);
        Assert.Equal(max, HeroHp);
        int shield = CharacterControl.heal / 2;
        Assert.Equal((max + shield) + " / " + max, hero.t_hp.text);
        GameManager.Action(T.NagativeBad);
        Assert.Equal(max, HeroHp);
        Assert.InRange(UserData.EncToDecInt(hero.protective), shield - 16, shield - 11);
        Host.Wait(5);
        Assert.Equal(0, UserData.EncToDecInt(hero.protective));
        Assert.Equal(max + " / " + max, hero.t_hp.text);

        // Hero 2, Stun: the pieces stop for combo / 5 seconds, at most 3.
        foreach (int combo in new[] { 5, 25 }) {
            Lane(2, 0);
            Skill(combo);
            Host.Wait(Math.Min(combo / 5f, 3) - 0.1f);
            Assert.True(KeyBoardManager.stop);
            Host.Wait(0.2f);
            Assert.False(KeyBoardManager.stop);
        }

        // Hero 3, Single: removes the shield pieces, or with the power skill every non-boss piece.
        Lane(3, 0, 3, 7);
        WaitFor(() => new[] { T.NagativeBad, T.NagativeShield, T.NagativeBossHardShield }.All(t => Pieces.Any(k => k.type == t)));
        Skill(5);
        Assert.All(Pieces, k => Assert.Equal(k.type == T.NagativeShield, Dying(k)));
        Host.Wait(0.5f);
        Skill(10);
        Assert.All(Pieces, k => Assert.Equal(k.type > T.Good && k.type < T.NagativeBossHardShield, Dying(k)));
        // The pieces it pushes past the end were already leaving: each goes back to the pool once.
        Host.Wait(1.5f);
        Assert.DoesNotContain(PlayerLoop.Log, l => l.Contains("Despawn of an object it did not spawn"));

        // Hero 4, BloodSucking: heals 60% of the damage.
        Lane(4, 0);
        GameManager.instance.character.currentHp = Lock.Encrypt("10");
        monsterHp = MonsterHp;
        Skill(10);
        Assert.Equal(Math.Round((monsterHp - MonsterHp) * 0.6), CharacterControl.heal, 0);
        Assert.Equal(10 + CharacterControl.heal, HeroHp);
        Play.NoException();
    }

    // A player at the top level (no stat pick) who has reached this chapter, on its map.
    static string Reached(int chapter, int seed = 1, bool sureCritical = false) {
        Play.Boot();
        UserData.equipItem.cri = Lock.Encrypt(sureCritical ? "100" : "0");
        UserData.TutoClear = true;
        UserData.UserChapter = chapter;
        UserData.BossEvent = true;
        UserData.charInfo[0].exp = Lock.Encrypt("7865858");
        UnityEngine.Random.seed = seed;
        Play.Chapter(chapter);
        Play.Do("wait 1.6", "send GameManager OnSkip", "wait 0.1");
        return Application.persistentDataPath;
    }

    static string Popup(string popup) { return GameObject.Find("UI_Popup/" + popup + "(Clone)") ? Play.Do("show") : null; }

    [Fact]
    public void APowerStoneOrABossTreasureRaisesTheEquipmentAndOpensTheTreasurePopup() {
        // Chapter 11 stage 1 (every piece critical: the roll is the seed's): a power stone.
        string save = Reached(11, seed: 4, sureCritical: true);
        Play.LastHp();
        Play.Tap(good: true);
        Transform stone = null;
        WaitFor(() => (stone = GameManager.gameResultSystem.treasure ?? stone) && Popup("Popup_Treasure") != null);
        int amount = UserData.equipItem.MinAtk(true);
        Assert.Contains(amount, new[] { 2, 3, 5 });
        Assert.Equal(new Vector3(0, 0.5f, 0), stone.position);
        string show = Popup("Popup_Treasure");
        Assert.Contains("T_Head: " + Localization.Get("equipitemheader").Replace("##", Localization.Get("powerstonename0") + " +" + amount), show);
        Assert.Contains("T_UserAtk: [ffff00]" + UserData.GetMinAtk(), show);
        show = Play.Do("send UI_Popup/Popup_Treasure(Clone)/BT_Back OnClick", "wait 2", "show");
        Assert.Null(Popup("Popup_Treasure"));
        Assert.Equal(2, GameManager.instance.Stage);
        Play.NoException();
        Play.Boot(save);
        Assert.Equal(amount, UserData.equipItem.MinAtk(true));

        // Chapter 1's boss on the newest chapter: its treasure (DropItem row 1: min attack +5).
        save = Reached(1);
        GameManager.instance.Stage = 5;
        Play.LastHp();
        Play.Tap(good: true);
        Play.Do("wait 5", "send GameManager OnSkip", "wait 0.1");
        int gold = UserData.UserGold;
        Play.LastHp();
        Play.Tap(good: true);
        // The gold drop counts up on the label.
        WaitFor(() => UserData.UserGold > gold);
        Assert.Contains("T_Gold: " + gold.ToString("N0"), Play.Do("show"));
        WaitFor(() => Popup("Popup_Treasure") != null);
        show = Popup("Popup_Treasure");
        Assert.Contains("T_Head: " + Localization.Get("equipitemheader").Replace("##", Localization.Get("equipitem0")), show);
        Assert.Contains("T_Info: " + Localization.Get("equipiteminfo0").Replace("##", "5"), show);
        Assert.Equal(5, UserData.equipItem.MinAtk(true));
        Assert.Contains("T_Gold: " + UserData.UserGold.ToString("N0"), show);
        Transform glow = UnityEngine.Object.FindObjectOfType<TreasureControl>().effect.transform;
        show = Play.Do("send UI_Popup/Popup_Treasure(Clone)/BT_Back OnClick", "show");
        Assert.Contains("UI_Talk/T_Talk: " + Localization.Get("char0Endment1").Split('&')[0], show);
        // The closed popup stopped the treasure's spinning glow.
        Quaternion turn = glow.rotation;
        Play.Do("wait 0.5");
        Assert.Equal(turn, glow.rotation);
        Play.NoException();
        Play.Boot(save);
        Assert.Equal(5, UserData.equipItem.MinAtk(true));
    }

    [Fact]
    public void AutoBattleNeedsItsPurchaseThenTheBarAttacksForThePlayer() {
        AndroidInAppPurchaseManager.TestReset();
        using var server = Play.ReceiptServer();
        Lane(0, 0);
        GameManager gm = GameManager.instance;
        Play.Do("send GameManager OnAuto", "send UI_Popup/Popup_InAppAuto(Clone)/BT_Buy OnClick", "wait 0.1");
        Assert.Contains("purchase(combo_auto_01)", AndroidInAppPurchaseManager.Calls);
        Assert.False(UserData.InAppAuto || UserData.Auto || gm.tg_auto.value);
        Play.Do("send UI_Popup/Popup_InAppAuto(Clone)/BT_Close OnClick");
        Assert.Null(Popup("Popup_InAppAuto"));

        // Paid in the fight: auto starts at once, the popup closes and the purchase is confirmed.
        AndroidInAppPurchaseManager.TestPaysNextPurchase = true;
        Play.Do("send GameManager OnAuto", "send UI_Popup/Popup_InAppAuto(Clone)/BT_Buy OnClick");
        Play.Until(() => UserData.Auto);
        Assert.True(gm.tg_auto.value);
        Assert.Null(Popup("Popup_InAppAuto"));
        Assert.Equal(Localization.Get("purchasesuccess"), AndroidMessage.Last.title);
        // A tap is refused; the bar hits the good pieces itself.
        WaitFor(() => KeyBoardManager.keyBoards.Count > 0 && KeyBoardManager.keyBoards.All(p => p.tag == "KeyBoard"));
        int hp = MonsterHp;
        gm.OnAttackButton();
        Assert.Equal(hp, MonsterHp);
        Host.Wait(Host.Frame);
        Assert.True(MonsterHp < hp);
        Assert.Contains("T_Message: " + Localization.Get("autooffpopup"), Play.Do("wait 2", "send GameManager OnAuto", "show"));
        Assert.False(UserData.Auto);
        Play.NoException();
    }

    [Fact]
    public void TheFirstTimeTutorialBlocksOnItsThirdKeyboardAndIsClearedAtChapter1sBoss() {
        Play.Boot();
        string save = Application.persistentDataPath;
        Play.Chapter(1);
        Transform keyboard3 = GameObject.Find("UI_Popup/Popup_Tuto(Clone)").transform.Find("KeyBoard_3");
        for (int step = 0; step < 8; step++) {
            Play.Do("wait 1.2", "send UI_Popup/Popup_Tuto(Clone) OnClick");
            // The third tap shows a harmful keyboard that the hero blocks, the fourth shrinks it away.
            if (step == 2)
                Assert.True(keyboard3.gameObject.activeSelf);
            if (step == 2 || step == 3) {
                Assert.Contains(": " + Localization.Get("BLOCK"), Play.Do("wait 0.35", "show"));
                Play.Do("wait 0.5");
                Assert.False(keyboard3.gameObject.activeSelf);
            }
        }
        Assert.Contains("UI_Talk/T_Talk: " + Localization.Get("char0Startment1").Split('&')[0], Play.Do("show"));
        Assert.False(UserData.TutoClear);

        // Saved once chapter 1's boss (stage 6) is reached.
        UserData.charInfo[0].exp = Lock.Encrypt("7865858");
        Play.Do("send GameManager OnSkip", "wait 0.1");
        GameManager.instance.Stage = 5;
        Play.LastHp();
        Play.Tap(good: true);
        Play.Do("wait 5");
        Assert.Equal(MonsterData.StageType.Boss, MonsterData.stageType);
        Play.NoException();
        Play.Boot(save);
        Assert.True(UserData.TutoClear);
    }

    [Fact]
    public void TheLevelUpTutorialLocksThePickUntilOnlyHpIsOpenAndIsSaved() {
        Play.ToLane();
        string save = Application.persistentDataPath, stat = "send UI_Popup/Popup_Stat(Clone)/";
        Play.LastHp();
        Play.Tap(good: true);
        WaitFor(() => StatPointPopup.popup);
        StatPointPopup popup = StatPointPopup.popup.GetComponent<StatPointPopup>();
        // The buttons grow in one after another; the last one's tween starts the tutorial.
        float start = Time.time;
        WaitFor(() => popup.sp_tuto.activeSelf);
        Assert.Equal(1.3f, Time.time - start, 1);
        Assert.Contains("SP_Tuto/T_Text: " + Localization.Get("leveltuto0"), Play.Do("show"));
        Assert.All(popup.buttons.Take(3), b => Assert.Equal(Vector3.one, b.transform.localScale));
        Assert.All(popup.buttons.Take(3), b => Assert.False(b.GetComponent<UIButton>().enabled));
        // A second tap while the card's collider is off (a second) is not taken.
        Play.Do(stat + "SP_Tuto OnClick", stat + "SP_Tuto OnClick");
        Assert.Contains("SP_Tuto/T_Text: " + Localization.Get("leveltuto1"), Play.Do("show"));
        Play.Do("wait 1.1", stat + "SP_Tuto OnClick");
        Assert.Equal(new[] { false, false, true }, popup.buttons.Take(3).Select(b => b.GetComponent<UIButton>().enabled));
        Play.Do(stat + "BT_Hp OnClick");
        Play.NoException();
        Play.Boot(save);
        Assert.True(UserData.LevelTutoClear);
    }

    // The rules these rest on.

    // A piece of this type put at x on the lane (the pieces are held still).
    static KeyBoardControl Put(T type, float x) {
        int count = 0;
        KeyBoardControl k = GameManager.instance.KeyBoardSpawnInit(ref count, type).GetComponent<KeyBoardControl>();
        typeof(KeyBoardManager).GetField(Counts[type]).SetValue(null, Count(type) + 1);
        k.transform.position = new Vector3(x, KeyBoardManager.leftPos.y, 0);
        return k;
    }

    [Fact]
    public void BoomAndHoleReachOnlyThePiecesInTheirRange() {
        Lane(0);
        KeyBoardManager.stop = true;
        // Range boxes 0.3 (boom) and 0.4 (hole) wide, pieces 0.08, each times its scale.
        foreach (T type in new[] { T.NagativeBoom, T.NagativeHole }) {
            float x = type == T.NagativeBoom ? 0.15f : -0.2f, d = type == T.NagativeBoom ? 0.1f : 0.15f;
            KeyBoardControl center = Put(type, x);
            KeyBoardControl[] put = new[] { -2.5f * d, -d, d, 2.5f * d }.Select(dx => Put(T.Normal, x + dx)).Append(Put(T.NagativeBossHardShield, x + d / 2)).ToArray();
            Under(type);
            float half = (type == T.NagativeBoom ? 0.3f : 0.4f) * center.transform.localScale.x / 2;
            KeyBoardControl[] inRange = Pieces.Where(k => k != center && Math.Abs(k.transform.position.x - x) < half + 0.04f * k.transform.localScale.x).ToArray();
            Assert.Equal(new[] { false, true, true, false, true }, put.Select(inRange.Contains));
            Dictionary<KeyBoardControl, float> before = Pieces.ToDictionary(k => k, k => k.transform.position.x);
            Play.Do("send GameManager OnAttackButton", "wait 0.3");
            foreach (KeyBoardControl k in before.Keys.Where(k => k != center)) {
                bool reached = inRange.Contains(k) && (type == T.NagativeHole || k.type != T.NagativeBossHardShield);
                if (type == T.NagativeBoom)
                    Assert.Equal(reached, Dying(k));
                else
                    Assert.Equal(reached ? x : before[k], k.transform.position.x, 3);
            }
            Host.Wait(0.5f);
        }

        // A hole that reaches the end untapped, with a piece in its range, comes back from the pool
        // with an empty range.
        KeyBoardControl hole = Put(T.NagativeHole, -0.45f);
        Put(T.Normal, -0.4f);
        Host.Wait(Host.Frame);
        Assert.NotEmpty(Range(hole));
        KeyBoardManager.stop = false;
        WaitFor(() => !hole.gameObject.activeSelf);
        for (int i = 0; i < 500 && Put(T.NagativeHole, 2f) != hole; i++) { }
        Assert.Equal(T.NagativeHole, hole.type);
        Assert.Empty(Range(hole));
    }

    static readonly Dictionary<T, string> Counts = Enum.GetValues(typeof(T)).Cast<T>().Where(t => t != T.FireBreath && t != T.FireBreathX)
        .ToDictionary(t => t, t => t <= T.Good ? "totalPositiveCount" : "total" + t.ToString().Replace("NagativeBoss", "").Replace("Nagative", "") + "Count");
    static int Count(T type) { return (int)typeof(KeyBoardManager).GetField(Counts[type]).GetValue(null); }

    // Each type whose count is not the number of its pieces on the lane (good ones counted together).
    static string[] Miscounted() {
        return Counts.Keys.Where(t => t != T.Good && Count(t) != Pieces.Count(k => k.type == t || t == T.Normal && k.type == T.Good))
            .Select(t => t + " " + Count(t)).ToArray();
    }

    [Fact]
    public void NoPieceIsCountedTwiceAndEachBossPieceComesOnce() {
        // A piece at the lane's end hits the hero and shrinks away: under the bar still, it is not
        // there for a tap to block it as well.
        Lane(0);
        KeyBoardManager.stop = true;
        KeyBoardControl bad = Put(T.NagativeBad, -0.47f);
        WaitFor(() => GameManager.instance.bar.transform.position.x < -0.46f);
        KeyBoardManager.stop = false;
        WaitFor(() => Dying(bad));
        Assert.DoesNotContain(bad.gameObject, KeyBoardManager.keyBoards);

        // A busy lane: the count of each type follows its pieces. Boom, Hole and Very Boom are left
        // out: a piece that leaves inside their range stays in its list (Unity 4 sends no trigger exit
        // for a collider that goes away), so they may send it off twice.
        Lane(0, 0, 2, 3, 4, 6, 7, 8, 9, 10, 11, 12, 14);
        for (int frame = 0; frame < 3600; frame++) {
            if (frame % 7 == 0 && KeyBoardManager.keyBoards.Count > 0)
                Tap();
            else if (frame % 150 == 0 && Combo > 4)
                Host.Send("GameManager", "OnSkill");
            else
                Host.Wait(Host.Frame);
            Assert.Empty(Miscounted());
            Assert.All(Pieces.Where(k => k.type > T.NagativeBoom).GroupBy(k => k.type), g => Assert.Single(g));
        }
        Play.NoException();
    }

    [Fact]
    public void APieceThatLeavesTwiceDoesNotTakeItsCountBelowZero() {
        // A bad piece blocked just before the stage clears is sent off again by the clear.
        Lane(0);
        KeyBoardManager.stop = true;
        Put(T.NagativeBad, 0);
        Put(T.Normal, 0);
        Under(T.NagativeBad, k => KeyBoardManager.keyBoards.Exists(p => p.tag == "KeyBoard"));
        Tap();
        Play.LastHp();
        Tap();
        Host.Wait(1);
        Assert.Equal(0, KeyBoardManager.totalBadCount);
        Assert.Empty(Miscounted());
    }
}
