/*
 * Resolves the end of a battle: StageClear or StageOver runs once, guarded by a shared flag, and
 * then hands off to coroutines. On a clear, Reward grants experience and rolls gold. It then
 * spawns a treasure, power stone, potion or dragon piece drop at the monster, and
 * ChapterStageSetting advances stage and chapter progress. CharacterRun then returns to the map,
 * lets the spawned drop play, or runs the character to the next stage and picks its intro. Raid
 * clears stop after the reward and skip the progress and run steps, while StageOver only clears
 * the keyboards and opens the game-over popup after a second.
 */
using UnityEngine;
using System.Collections;
using System;

public class GameResultSystem : MonoBehaviour {
    /// <summary>
    /// Exposes the once-only guard shared by StageClear and StageOver; nothing in this class sets
    /// it back to false, so it must be reset from outside before another result can be handled.
    /// </summary>
    public bool OnlyOne
    {
        get
        {
            return onlyOne;
        }
        set
        {
            onlyOne = value;
        }
    }
    /// <summary>
    /// These strings are compared against MonsterData.Type, and Treasure also parses the type to
    /// index MonsterData.DropItem.
    /// </summary>
    public const string AbyssBossType = "12";
    public const string JinBossType = "11";
    public const string TreasureHunterType = "10";
    public GameObject gameoverpopup;
    /// <summary>
    /// Last drop spawned by Treasure, PowerStone or DragonPiece; Reward sets it to null first, and
    /// CharacterRun uses a non-null value to play the drop instead of running on.
    /// </summary>
    public Transform treasure;
    /// <summary>
    /// When true, Gold doubles its payout, so both the particles and the credited amount grow.
    /// </summary>
    public bool comboFinish = false;           
                                              
    bool onlyOne = false;
    /// <summary>
    /// Chapter captured at the start of StageClear, so Reward, ChapterStageSetting and Talk keep
    /// using it after GameManager.SelectChapter has been advanced.
    /// </summary>
    int selectchapter = 0;
    /// <summary>
    /// Set by Reward when a boss in a chapter below 11 is beaten but that chapter isn't the
    /// furthest unlocked one; makes CharacterRun go back to the map.
    /// </summary>
    bool alreadyClearChapter = false;
    public void StageClear()
    {
        if (!onlyOne)
        {
            onlyOne = true;
            //한번만 호출되게 하는 변수            
            GameManager.instance.StopAllCoroutine();
            //코루틴 다종료

            if (GameManager.instance.raidData)
            {
                GameManager.instance.raidData.GetComponent<FireBreathEvent>().AllStop();
                GameManager.instance.raidData.GetComponent<FireBreathEvent>().TextDelete();
            }

            GameManager.touchEnable = false;

            GameManager.instance.character.spine.timeScale = 1;

            // WinAnimation only changes the animation for stage types other than Normal and
            // Random.
            Invoke("WinAnimation", 1f);

            selectchapter = GameManager.SelectChapter;

            // Stage Clear
            int stage = UserData.EncToDecInt(MonsterData.Level);
            // Raid stages never count toward the best stage, and the leaderboard is only updated
            // on a new best while Google Play is connected.
            if (stage > UserData.UserBestStage && RaidData.RaidBattle == false)
            {
                UserData.UserBestStage = stage;

                if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED)
                {
                    SA_Singleton<GooglePlayManager>.instance.SubmitScoreById(AndroidGooglePlayManager.LEADERBOARD_ID, UserData.UserBestStage);
                }
            }

            // Both run as coroutines; the keyboard clear does all its work before its first yield,
            // so the keyboards are gone within this frame.
            StartCoroutine(Reward());

            StartCoroutine(NagativeKeyBoardDestroy());

        }
    }

    /// <summary>
    /// Called from Reward after the drop is spawned. On a chapter's last stage it resets Stage to 1
    /// for chapters below 21 but keeps counting up from 21 on, and advances the unlocked and
    /// selected chapters, both capped at 21; any other stage just adds one to Stage.
    /// </summary>
    void ChapterStageSetting()
    {
        if (GameManager.instance.LastStage)
        {
            // Clearing chapter 10 as the unlocked chapter counts as clearing every chapter;
            // chapters 11 to 20 submit the abyss achievement.
            if (UserData.UserChapter == 10 && selectchapter == 10)
            {
                AchievementManager.SubmitChapterAllClear();
            }
            else if (selectchapter < 21 && selectchapter > 10)
            {
                AchievementManager.SubmitAbyss();
            }
            if (selectchapter < 21)
            {
                GameManager.instance.Stage = 1;
            }
            else
            {
                GameManager.instance.Stage = (GameManager.instance.Stage + 1);
            }

            // An uncleared Jin boss leaves the chapter counters untouched, though Stage has still
            // been changed above.
            if (MonsterData.stageType == MonsterData.StageType.Boss && MonsterData.Type == JinBossType && UserData.BossClear == false)
            {
                // exceptions
            }
            else
            {
                // Beating the treasure hunter in chapter 10, while chapter 10 is the unlocked one,
                // raises ClearCount up to at most 4 and grants an artifact unless
                // Artifact.JinBoos() returns true.
                if (MonsterData.stageType == MonsterData.StageType.Boss && MonsterData.Type == TreasureHunterType && UserData.UserChapter == 10 && selectchapter == 10)
                {
                    if (UserData.ClearCount < 4)
                    {
                        UserData.ClearCount++;
                    }
                    if (!Artifact.JinBoos())
                    {
                        UserData.ArtifactCount++;
                        Common.PopupCreate("Popup_Congratulation").GetComponent<CongratulationPopup>().Init(CongratulationPopup.Type.Artifact);
                    }
                    AchievementManager.SubmitArtifact();
                }
                // Only clearing the furthest unlocked chapter unlocks the next; replaying an older
                // one leaves UserChapter as is. Example: UserChapter 20, selectchapter 20 gives
                // 21.
                if (UserData.UserChapter < 21 && selectchapter == UserData.UserChapter)
                {
                    UserData.UserChapter++;
                }
                if (UserData.UserChapter > 20) //to prevent from exceeding UserChapter
                {
                    UserData.UserChapter = 21;
                }

                // The selected chapter always moves on, e.g. replaying chapter 3 with UserChapter
                // 7 selects chapter 4 next.
                GameManager.SelectChapter++;
                if (GameManager.SelectChapter > 20)
                {
                    GameManager.SelectChapter = 21;
                }
            }

            // The positive keyboards are only cleared here when a chapter ends.
            StartCoroutine(PositiveKeyBoardDestroy());
        }
        else
        {
            GameManager.instance.Stage = (GameManager.instance.Stage + 1);
        }
    }

    void WinAnimation()
    {
        if (MonsterData.stageType != MonsterData.StageType.Normal && MonsterData.stageType != MonsterData.StageType.Random)
        {
            GameManager.instance.character.spine.AnimationName = string.Empty;
            GameManager.instance.character.spine.AnimationName = "Win";
        }
    }
    /// <summary>
    /// Calls Disapeear(false) on each object tagged NagativeKeyBoard, then empties the shared
    /// KeyBoardManager.keyBoards list.
    /// </summary>
    IEnumerator NagativeKeyBoardDestroy()
    {
        GameObject[] nagativeKeyBoard = GameObject.FindGameObjectsWithTag("NagativeKeyBoard");
        foreach (GameObject obj in nagativeKeyBoard)
        {
            obj.GetComponent<KeyBoardControl>().Disapeear(false);
        }
        KeyBoardManager.keyBoards.Clear();
        yield return null;
    }
    /// <summary>
    /// Same as the negative variant but for objects tagged KeyBoard; it also empties the shared
    /// list.
    /// </summary>
    IEnumerator PositiveKeyBoardDestroy()
    {
        GameObject[] positiveKeyBoards = GameObject.FindGameObjectsWithTag("KeyBoard");
        foreach (GameObject obj in positiveKeyBoards)
        {
            obj.GetComponent<KeyBoardControl>().Disapeear(false);
        }
        KeyBoardManager.keyBoards.Clear();
        yield return null;
    }
    /// <summary>
    /// Gives the rewards in a fixed order: experience first, then after 0.5 s a drop chosen by
    /// stage kind, then after another 0.5 s hides the monster and updates progress, and finally
    /// either opens the stat popup on level-up or starts CharacterRun.
    /// </summary>
    IEnumerator Reward()
    {
        alreadyClearChapter = false;
		treasure = null;

        // Level before the experience gain, compared again at the end to count level-ups.
        int oldLevel = UserData.UserLevelExpDemandExp()[0];
        // Experience is doubled when the ExpBonus purchase is set.
        UserData.EncPlus(ref UserData.charInfo[UserData.SelectCharacter].exp, UserData.EncToDecInt(MonsterData.Exp) * (UserData.inapplist.ExpBonus ? 2 : 1));
        // Clamps the stored experience so it never goes above this cap; the value is written back
        // encrypted like the rest.
        if (UserData.EncToDecInt(UserData.charInfo[UserData.SelectCharacter].exp) >= 7865858)
        {
            UserData.charInfo[UserData.SelectCharacter].exp = Lock.Encrypt("7865858");
        }
        GameManager.instance.character.Init();

        UserData.ClassDataSave(UserData.charInfo, "charInfo");

        yield return new WaitForSeconds(.5f);

        Time.timeScale = 1;

        // Random.Range's integer upper bound is exclusive, so the base roll is 1 to maxGold
        // inclusive before the artifact multiplier; e.g. maxGold 10 and Artifact.Gold() 2 give 2
        // to 20.
        int getGold = UnityEngine.Random.Range(1, UserData.EncToDecInt(MonsterData.maxGold) + 1) * Artifact.Gold();

        // Raid clears mark the raid as cleared the first time, spawn dragon pieces and pay gold
        // from the monster's HP, then stop, with no progress update or run. Example: HP 250000
        // gives 25, then 125 gold; HP below 10000 gives 0.
        if (RaidData.RaidBattle)
        {
            if (RaidMapControl.SelectRaid == 1 && !UserData.Raid1Clear)
            {
                UserData.Raid1Clear = true;
                MainManager.situ = HelpPopup.Situation.Raid1Clear;
            }
            else if (RaidMapControl.SelectRaid == 2 && !UserData.Raid2Clear)
            {
                UserData.Raid2Clear = true;
                MainManager.situ = HelpPopup.Situation.Raid2Clear;
            }
            DragonPiece();
            int maxHp = UserData.EncToDecInt(MonsterData.Hp);
            maxHp = maxHp / 10000;
            Gold(maxHp * 5);
            yield break;
        }
        else if (MonsterData.stageType == MonsterData.StageType.Boss)
        {
            // Boss gold is doubled here, and Gold may double it again for a combo finish.
            getGold = getGold * 2;

            // From chapter 11 a boss drops a treasure only for the Jin boss or a not yet cleared
            // abyss boss, otherwise a power stone; below 11 a treasure only comes from the
            // furthest unlocked chapter.
            if (selectchapter >= 11)
            {
                if (MonsterData.Type == JinBossType)
                {
                    Treasure();
                }
                else if (MonsterData.Type == AbyssBossType && !UserData.AbyssBossClear)
                {
                    Treasure();
                }
                else
                {
                    PowerStone();
                }
            }
            else
            {
                if (selectchapter == UserData.UserChapter)
                {
                    Treasure();
                }
                else
                {
                    alreadyClearChapter = true;
                }
            }

            // At full HP Potion(0) falls through to Gold(0), which plays the gold effect and sound
            // but adds nothing.
            Potion(0);
            Gold(getGold);
        }
        else
        {
            // Roll 0 to 99: below chapter 11 it is 50/50 potion or gold; from 11 on 40% potion,
            // 40% gold, 20% power stone. A potion at full HP is paid as the same gold instead.
            int roll = UnityEngine.Random.Range(0, 100);
            if (selectchapter < 11)
            {
                if (roll < 50)
                {
                    Potion(getGold);
                }
                else
                {
                    Gold(getGold);
                }
            }
            else
            {
                if (roll < 40)
                {
                    Potion(getGold);
                }
                else if (roll < 80)
                {
                    Gold(getGold);
                }
                else
                {
                    PowerStone();
                }
            }
        }
        yield return new WaitForSeconds(.5f);
        // Keeps the monster visible only for an uncleared Jin boss.
        if (MonsterData.stageType != MonsterData.StageType.Boss || MonsterData.Type != JinBossType || UserData.BossClear)
        {
            GameManager.instance.monster.gameObject.SetActive(false);
        }

        ChapterStageSetting();

        yield return new WaitForSeconds(0.5f);

        // When a level was gained, the stat popup is shown and CharacterRun is not started from
        // here.
        if (UserData.UserLevelExpDemandExp()[0] - oldLevel != 0)
        {
            yield return new WaitForSeconds(1f);
            // Stores the number of levels gained, encrypted as a string.
            StatPointPopup.levelupCount = Lock.Encrypt((UserData.UserLevelExpDemandExp()[0] - oldLevel).ToString());
            Common.PopupCreate("Popup_Stat");
        }
        else
        {
            StartCoroutine(CharacterRun());
        }
    }
    /// <summary>
    /// Plays the gold effect at the monster and credits the player at once, while Increase animates
    /// the label afterwards. Particles: up to 10 gold shows one per gold, 11 to 19 shows 15, 20 or
    /// more shows 25; e.g. 7 gives 7, 12 gives 15, 40 gives 25.
    /// </summary>
    void Gold(int getGold)
    {
        Vector3 pos = GameManager.instance.monster.transform.position;
        Transform gold = PathologicalGames.PoolManager.Pools["Effect"].Spawn("Gold", 3f);
        SoundManager.PlaySFX("Gold");
        if (comboFinish)
        {
            getGold = getGold * 2;
        }
        gold.position = pos;
        if (10 >= getGold)
        {
            gold.particleSystem.maxParticles = getGold;
        }
        else if (20 > getGold)
        {
            gold.particleSystem.maxParticles = 15;
        }
        else
        {
            gold.particleSystem.maxParticles = 25;
        }

        StartCoroutine(Increase(getGold));
        UserData.UserGold += getGold;
    }
    /// <summary>
    /// The drop row is MonsterData.Type minus one, e.g. type "11" reads DropItem[10], with column 1
    /// the sprite, 2 the stat and 3 the amount.
    /// </summary>
    void Treasure()
    {
        treasure = PathologicalGames.PoolManager.Pools["Effect"].Spawn("Treasure", GameManager.instance.monster.transform.position, Quaternion.identity);
        TreasureControl treasureControl = treasure.GetComponent<TreasureControl>();
        int item = (int.Parse(MonsterData.Type) - 1);
        treasureControl.CurrentChapter = selectchapter;
        treasureControl.Item = item.ToString();
        treasureControl.Stat = MonsterData.DropItem[item][2];
        treasureControl.Amount = MonsterData.DropItem[item][3];
        treasure.GetComponent<tk2dSprite>().SetSprite(MonsterData.DropItem[item][1]);
    }
    /// <summary>
    /// Amount is 2 for rolls 0 to 39, 3 for 40 to 79 and 5 for 80 to 99.
    /// </summary>
    void PowerStone()
    {
        int roll = UnityEngine.Random.Range(0, 100);
        int amount = 2;
        if (roll < 40)
        {
            amount = 2;
        }
        else if (roll < 80)
        {
            amount = 3;
        }
        else
        {
            amount = 5;
        }

        treasure = PathologicalGames.PoolManager.Pools["Effect"].Spawn("PowerStone", GameManager.instance.monster.transform.position, Quaternion.identity);
        treasure.GetComponent<PowerStoneControl>().Amount = amount.ToString();
        treasure.GetComponent<PowerStoneControl>().CurrentChapter = selectchapter;
    }
    /// <summary>
    /// Raid 2 gives 5 pieces, any other raid 1. The pickup tween is started here after 2 s because
    /// the raid path of Reward never reaches CharacterRun.
    /// </summary>
    void DragonPiece()
    {
        int count = 1;
        if (RaidMapControl.SelectRaid == 1)
        {
            count = 1;
        }
        else if (RaidMapControl.SelectRaid == 2)
        {
            count = 5;
        }
        treasure = PathologicalGames.PoolManager.Pools["Effect"].Spawn("DragonPiece", GameManager.instance.monster.transform.position, Quaternion.identity);
        treasure.GetComponent<DragonPieceControl>().Amount = count.ToString();
        treasure.GetComponent<DragonPieceControl>().Invoke("GetTweenPlay", 2f);
    }
    /// <summary>
    /// At full HP the potion is replaced by getGold; otherwise a potion spawns at the monster with
    /// z set to 0.1.
    /// </summary>
    void Potion(int getGold = 0)
    {
        if (UserData.EncToDecInt(GameManager.instance.character.currentHp) == UserData.GetHp())
        {
            Gold(getGold);
        }
        else
        {
            Vector3 pos = GameManager.instance.monster.transform.position;
            pos.z = 0.1f;
            PathologicalGames.PoolManager.Pools["Effect"].Spawn("Potion", pos, Quaternion.identity);
        }
    }
    /// <summary>
    /// For the Jin boss or the abyss boss it sets the clear flag and MainManager.situ, submits the
    /// achievement and starts the matching talk; the abyss branch doesn't check the stage type.
    /// </summary>
    public void GameEnding()
    {
        if (MonsterData.Type == JinBossType && MonsterData.stageType == MonsterData.StageType.Boss)
        {
            AchievementManager.SubmitKillBoss11();
            UserData.BossClear = true;
            MainManager.situ = HelpPopup.Situation.JinBossClear;
            GameManager.instance.talkSituation = GameEnum.Talk.Ending;
            GameManager.instance.Talk(-10);
        }
        else if (MonsterData.Type == AbyssBossType)
        {
            AchievementManager.SubmitKillBoss12();
            UserData.AbyssBossClear = true;
            MainManager.situ = HelpPopup.Situation.AbyssClear;
            GameManager.instance.talkSituation = GameEnum.Talk.End;
            GameManager.instance.Talk(12);
        }
    }

    /// <summary>
    /// Runs after the rewards with three outcomes: back to the map after 2 s for an already-cleared
    /// chapter, the spawned drop's pickup tween after 1 s, or a run to the next stage.
    /// </summary>
    public IEnumerator CharacterRun()
    {
        Time.timeScale = 1;

        if (alreadyClearChapter)
        {
            yield return new WaitForSeconds(2f);
            MainManager.MapShow(true, true);
        }
        else
        {
            // Whichever control the drop carries gets its GetTweenPlay invoked.
            if (treasure)
            {
                if (treasure.GetComponent<TreasureControl>())
                {
                    treasure.GetComponent<TreasureControl>().Invoke("GetTweenPlay", 1f);
                }
                if (treasure.GetComponent<PowerStoneControl>())
                {
                    treasure.GetComponent<PowerStoneControl>().Invoke("GetTweenPlay", 1f);
                }
            }
            else
            {
                // Stage 1 here follows a chapter's last stage below 21, so the UI is hidden and
                // the background effect is rebuilt for the new SelectChapter.
                if (GameManager.instance.Stage == 1)
                {
                    GameManager.instance.GameUIOnOff(false);
                    Destroy(GameManager.instance.bgEffect);
                    MainManager.BgEffectCreate(GameManager.SelectChapter);
                }
                GameManager.instance.character.spine.AnimationName = "Run";
                // Character 14 uses the "Walk1" sound.
                SoundManager.PlaySFX("Walk" + (UserData.SelectCharacter == 14 ? "1" : ""), true);
                MainManager.BgMove(true);
                GameManager.instance.bar.Reset();
                
                GameManager.instance.ssp_stagebar.Move();

                // The run lasts 1.5 s before the next stage is set up.
                yield return new WaitForSeconds(0.5f * 3f);
                SoundManager.StopSFX();
                // Self-assignment; any effect comes from UserGold's setter.
                UserData.UserGold = UserData.UserGold;
                GameManager.instance.character.PlayAnimation("Wait", true);
                MonsterData.StageSetting();
                MainManager.BgMove(false);

                yield return new WaitForSeconds(0.3f);
                // A new chapter opens with the chapter animation, except a Jin boss stage, which
                // talks or shows its popup; a later abyss boss stage talks first; anything else
                // starts the stage directly.
                if (GameManager.instance.Stage == 1)
                {
                    if (MonsterData.Type != JinBossType || MonsterData.stageType != MonsterData.StageType.Boss)
                    {
                        GameManager.instance.talkSituation = GameEnum.Talk.Start;
                        GameManager.instance.StartCoroutine("ChapterAnimation");
                    }
                    else if (MonsterData.Type == JinBossType && MonsterData.stageType == MonsterData.StageType.Boss)
                    {
                        if (GameManager.instance.talkSituation == GameEnum.Talk.JinBossNotFight)
                        {
                            GameManager.instance.Talk(-10);
                        }
                        else
                        {
                            Common.PopupCreate("Popup_JinBoss");
                        }
                    }
                }
                else if (MonsterData.Type == AbyssBossType && MonsterData.stageType == MonsterData.StageType.Boss)
                {
                    GameManager.instance.talkSituation = GameEnum.Talk.Boss;
                    GameManager.instance.Talk(12);
                }
                else
                {
                    GameManager.instance.Init(false);
                }

            }
        }
    }
    /// <summary>
    /// Sets the talk situation to RaidEnd or End and starts the talk for the chapter captured at
    /// clear time.
    /// </summary>
    public void Talk()
    {
        GameManager.instance.character.PlayAnimation("Wait", true);
        if (RaidData.RaidBattle)
        {
            GameManager.instance.talkSituation = GameEnum.Talk.RaidEnd;
        }
        else
        {
            GameManager.instance.talkSituation = GameEnum.Talk.End;
        }
        GameManager.instance.Talk(selectchapter);
    }

    /// <summary>
    /// Shares onlyOne with StageClear, so only the first of the two to run takes effect. Both
    /// keyboard sets are cleared, then after 1 s the game-over popup is created and kept in
    /// gameoverpopup.
    /// </summary>
    public IEnumerator StageOver()
    {

        if (!onlyOne)
        {
            onlyOne = true;

            GameManager.touchEnable = false;
            GameManager.instance.StopAllCoroutine();
            if (GameManager.instance.raidData)
            {
                GameManager.instance.raidData.GetComponent<FireBreathEvent>().AllStop();
                GameManager.instance.raidData.GetComponent<FireBreathEvent>().TextDelete();
            }
            StartCoroutine(NagativeKeyBoardDestroy());
            StartCoroutine(PositiveKeyBoardDestroy());

            yield return new WaitForSeconds(1f);
            Time.timeScale = 1;
            gameoverpopup = Common.PopupCreate("Popup_GameOver");
        }
    }
    /// <summary>
    /// Counts the gold label up in steps of 100, then 10, then 1, e.g. 235 takes 2+3+5 = 10 steps.
    /// The label holds the gold with the device's group separators.
    /// </summary>
    public IEnumerator Increase(int gold)
    {
        int remaining = gold;

        // Starts from the number currently shown, with commas stripped before parsing.
        int shownGold = int.Parse(GameManager.instance.t_Gold.text.Replace(",", ""), System.Globalization.NumberStyles.AllowThousands);

        int step = 0;
        yield return new WaitForSeconds(1.5f);
        // The loop sound plays even for 0 gold, since the wait and sound start before the loop
        // checks what remains.
        SoundManager.PlaySFXLoop(GameManager.LoopSound, "GoldIncrease", true);
        while (true)
        {
            if (remaining > 0)
            {
                if (remaining >= 100)
                {
                    step = 100;
                }
                else if (remaining >= 10)
                {
                    step = 10;
                }
                else if (remaining > 0)
                {
                    step = 1;
                }

                remaining = remaining - step;

                GameManager.instance.t_Gold.text = (shownGold += step).ToString("N0");
                // Each step takes 0.05 s plus one frame from the yield below.
                yield return new WaitForSeconds(0.05f);
            }
            else
            {
                break;
            }
            yield return null;
        }
        yield return new WaitForSeconds(0.1f);
        SoundManager.StopSFXObject(GameManager.LoopSound);
    }
}
