/*
 * Builds the monster for the current stage from static tables. StageSetting picks a type and level
 * from chapter, stage, boss-event and test-mode state, then reads a level row from DB and a type
 * row from TypeDB or BossDB. From these it derives attack, HP, gold, exp and timings, instantiates
 * the prefab, and ends with MonsterCreate to name and show it. Results sit in static strings
 * written through Lock.Encrypt and read back through UserData.EncToDecInt. DB, TypeDB, BossDB and
 * DeepAbyssDB must therefore be filled before StageSetting runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Globalization;

public class MonsterData : MonoBehaviour {
    public enum StageType
    {
        Normal,
        Boss,
        Random,
        Event
    }

    public static System.String minAtk;
    public static System.String maxAtk;
    public static System.String Hp;
    public static System.String maxGold;
    public static System.String Exp;
    public static System.String Level;
    public static System.String badRegenTime;
    public static System.String fastRegenTime;
    public static System.String boomRegenTime;
    public static System.String shieldRegenTime;
    public static System.String fastshieldRegenTime;
    public static System.String scrapRegenTime;
    public static System.String holeRegenTime;
    public static System.String fireRegenTime;
    public static System.String fire1RegenTime;
    public static System.String fire2RegenTime;
    public static System.String baseTime;
    public static System.String modTime;
    public static System.String attackSoundTrack;
    /// <summary>
    /// StageSetting overwrites this from the level row and puts this same value back whenever
    /// ClearCount is above 0.
    /// </summary>
    public static System.String Speed = Lock.Encrypt("0.3");

    /// <summary>
    /// DB is indexed by level - 1. Columns 1-3 feed attack and HP, 4 exp, 5 gold, 6 speed and 7-15
    /// timings.
    /// </summary>
    public static List<string[]> DB = new List<string[]>();
    /// <summary>
    /// In type rows, columns 2 and 3 are attack and HP multipliers, 4-18 are "1"/"0" flags, 19 is
    /// the model, 20 is a sound suffix, and 21-22 are boss hit and die tracks.
    /// </summary>
    public static List<string[]> TypeDB = new List<string[]>();
    public static List<string[]> BossDB = new List<string[]>();
    public static List<string[]> DropItem = new List<string[]>();
    /// <summary>
    /// Holds 15 entries per stage, filled either from the type row or by DeepAbyssSetting.
    /// </summary>
    public static List<bool> keyBoardEnableByStage = new List<bool>();

    public static StageType stageType = StageType.Normal;
    public static string Type = string.Empty;
    public static string Model = string.Empty;
    public static string ouch = "Ouch";
    public static string block = "Block";

    public static int hitSoundTrack = 1;
    public static int dieSoundTrack = 1;

    /// <summary>
    /// Each entry needs the keys "normal", "boss", "time" and "speed".
    /// </summary>
    public static Dictionary<string, string>[] DeepAbyssDB = new Dictionary<string, string>[3];

    /// <summary>
    /// 스테이지에 들어가기 전에 몬스터들 지탱하는 부분, MonsterData에 값을 설정해준다.
    /// </summary>
    public static void StageSetting()
    {
        // Cleared first because both flag paths below only append.
        keyBoardEnableByStage.Clear();

        int ChapterNumber = GameManager.SelectChapter;
        int StageNumber = GameManager.instance.Stage;

        int level;

        if (ChapterNumber < 21)
        {
            Type = GameManager.StageType[ChapterNumber - 1][StageNumber];

            // Chapters below 11 read the level from StageDB. Chapters 11-20 compute it, so chapter
            // 13, stage 4 gives 120 + 20 + 4 = 144.
            if (ChapterNumber < 11)
                level = int.Parse(GameManager.StageDB[ChapterNumber - 1][StageNumber]);
            else
                level = 120 + (ChapterNumber - 11) * 10 + StageNumber;
            // 스톰블루스 보스 11챕터 1스테이지.
            if (ChapterNumber == 11 && StageNumber == 1 && !UserData.BossClear && !UserData.BossEvent
                        && !Artifact.JinBoos())
            {
                GameManager.instance.talkSituation = GameEnum.Talk.JinBossNotFight;
                // Setting BossEvent means this forced b11 encounter happens only once; later
                // visits go through the artifact branch instead.
                UserData.BossEvent = true;
                Type = "b11";
                level = 200;
            }
            else if (!UserData.BossClear && Artifact.JinBoos() && ChapterNumber >= 11 && StageNumber == 1
                     && JinBossPopup.Fight != JinBossPopup.Status.NotFight)
            {
                GameManager.instance.talkSituation = GameEnum.Talk.JinBossFight;
                Type = "b11";
                level = 200;
            }
        }
        else
        {
            // Integer Random.Range excludes 34, so the type is b22 to b33.
            Type = "b" + UnityEngine.Random.Range(22, 34).ToString();
            //몬스터 레벨 = 플레이어의 깊은 심연 최고 스테이지 번호 + 1

            if (UserData.UserBestStage < 300)
                level = 301;
            else
            {
                // With a best stage of 300 or more, a freshly begun run uses 300 + the current
                // stage; otherwise the level is one above the best.
                if (MapControl.beginDeepAbyss) level = 300 + GameManager.instance.Stage;
                else level = UserData.UserBestStage + 1;
            }
        }

        //TestMode
        if (GameManager.instance.GetComponent<TestMode>().enabled)
        {
            GameManager.instance.GetComponent<TestMode>().MonsterInit();
            // The level is read back from MonsterData.Level, so test mode overrides every branch
            // above.
            level = UserData.EncToDecInt(MonsterData.Level);
        }

        // Levels above 300 reuse row 300 (level 420 reads DB[299]), while the formulas further
        // down still use the real level.
        string[] levelRow = DB[(level > 300 ? 300 : level) - 1];

        // These are reset on every call because the suffix from the type row is appended to them
        // below.
        ouch = "Ouch";
        block = "Block";
        attackSoundTrack = "MonsterAttack";

        hitSoundTrack = 1;
        dieSoundTrack = 1;

        string[] typeRow;

        // A "b" anywhere marks a boss. Once it is stripped, the number indexes BossDB from 1, so
        // b11 reads BossDB[10].
        if (Type.Contains("b"))
        {
            stageType = StageType.Boss;
            Type = Type.Replace("b", string.Empty);
            typeRow = BossDB[int.Parse(Type) - 1];
            if (Type == GameResultSystem.AbyssBossType)
            {
                // Forcing level 300 sends this boss into the 300-799 formula branch and keeps it
                // out of DeepAbyssSetting. The level row has already been chosen.
                level = 300;
            }
            GameManager.instance.LastStage = true;
            if (ChapterNumber == 1)
            {
                if (UserData.TutoClear == false)
                {
                    JapanManager.Instance.Tracking("ComboTutorial", "1");
                }
                UserData.TutoClear = true;
            }
        }
        else if (Type.Contains("r") || Type.Contains("e")) //Random stage
        {
            // Chapters below 11 draw type 0-31 and chapters 11-20 draw 37-66. TypeDB is indexed by
            // the number directly, with no -1.
            stageType = StageType.Random;
            if (ChapterNumber < 11)
                Type = UnityEngine.Random.Range(0, 32).ToString();
            else if (ChapterNumber < 21)
                Type = UnityEngine.Random.Range(37, 67).ToString();
            GameManager.instance.LastStage = false;
            typeRow = TypeDB[int.Parse(Type)];
        }
        else
        {
            stageType = StageType.Normal;
            GameManager.instance.LastStage = false;
            typeRow = TypeDB[int.Parse(Type)];
        }

        // The model string becomes part of the prefab path and the localization keys in
        // MonsterCreate.
        Model = typeRow[19];

        ouch += typeRow[20];
        block += typeRow[20];
        attackSoundTrack += typeRow[20];

        if(stageType == StageType.Boss)
        {
            hitSoundTrack = int.Parse(typeRow[21]);
            dieSoundTrack = int.Parse(typeRow[22]);
        }

        #region 2015-05-22 몬스터 스펙 수정
        float AstR = float.Parse(typeRow[2], CultureInfo.InvariantCulture);
        float HstR = float.Parse(typeRow[3], CultureInfo.InvariantCulture);

        // The product of the two multipliers picks the tier RdStR, which scales exp and gold. For
        // example, 1.5 × 2.8 = 4.2 falls in the tier below 5 and gives 1.5.
        float MultiStat = AstR * HstR;
        float RdStR;

        if (MultiStat < 3.7)
            RdStR = 1;
        else if (MultiStat < 5)
            RdStR = 1.5f;
        else if (MultiStat < 9)
            RdStR = 1.8f;
        else if (MultiStat < 16)
            RdStR = 2f;
        else
            RdStR = 2.5f;

        float clearRate = 1f;
        // clearRate applies only below level 120 and only for ClearCount 1-4; any other count
        // leaves it at 1.
        if (level < 120)
            switch (UserData.ClearCount)
            {
                case 1:
                    clearRate = 1.2f;
                    break;
                case 2:
                    clearRate = 1.5f;
                    break;
                case 3:
                    clearRate = 2f;
                    break;
                case 4:
                    clearRate = 2.5f;
                    break;
            }

        // Exp here is the row's exp times RdStR. Levels 300 and up replace it with a value derived
        // from HP.
        Exp = Lock.Encrypt("" + Mathf.RoundToInt(UserData.EncToDecInt(levelRow[4]) * RdStR));

        if (level < 120)
        {
            // Below level 120, each clear adds 35 to attack and 900 to HP before clearRate scales
            // them. Example: base 100, AstR 1.2, ClearCount 2 gives (120 + 70) × 1.5 = 285. maxAtk
            // is minAtk plus the scaled spread from column 2.
            minAtk = Lock.Encrypt(Mathf.RoundToInt((float.Parse(levelRow[1], CultureInfo.InvariantCulture) * AstR + 35 * UserData.ClearCount) * clearRate).ToString());
            maxAtk =
                Lock.Encrypt((
                    UserData.EncToDecInt(MonsterData.minAtk) + Mathf.RoundToInt((float.Parse(levelRow[2], CultureInfo.InvariantCulture) * AstR + 35 * UserData.ClearCount) * clearRate)).ToString());
            Hp = Lock.Encrypt(Mathf.RoundToInt((float.Parse(levelRow[3], CultureInfo.InvariantCulture) * HstR + 900 * UserData.ClearCount) * clearRate).ToString());
            maxGold = Lock.Encrypt((int.Parse(levelRow[5]) + UserData.ClearCount * 1).ToString());

        }
        else if (level < 300)
        {
            // Levels 120-299 use the row values times the multipliers; gold is halved and scaled
            // by RdStR.
            minAtk = Lock.Encrypt(Mathf.RoundToInt(float.Parse(levelRow[1], CultureInfo.InvariantCulture) * AstR).ToString());
            maxAtk =
                Lock.Encrypt(Mathf.RoundToInt(
                    UserData.EncToDecInt(MonsterData.minAtk) + float.Parse(levelRow[2], CultureInfo.InvariantCulture) * AstR).ToString());
            Hp = Lock.Encrypt(Mathf.RoundToInt(float.Parse(levelRow[3], CultureInfo.InvariantCulture) * HstR).ToString());
            maxGold = Lock.Encrypt(Mathf.RoundToInt(int.Parse(levelRow[5]) * RdStR * 0.5f).ToString());
            
        }
        else if (level < 800)
        {
            minAtk = Lock.Encrypt(Mathf.RoundToInt((Mathf.Pow(level, 1.85f) / 13 + (level - 1) * 2.5f) * AstR).ToString());
            maxAtk = 
                Lock.Encrypt((UserData.EncToDecInt(minAtk) 
                + Mathf.RoundToInt((Mathf.Pow(level, 1.7f) / 7 + (level - 1) * 2.5f) * AstR)).ToString());
            // From level 300 up, stats come from powers of the level. Level 400 gives HP of about
            // 400^1.4 × 20 ≈ 87,900 × HstR, and exp is HP / 6.5 + 400.
            Hp = Lock.Encrypt(Mathf.RoundToInt(Mathf.Pow(level, 1.4f) * 20 * HstR).ToString());
            maxGold = Lock.Encrypt(Mathf.RoundToInt(int.Parse(levelRow[5]) * RdStR * 0.5f).ToString());
            Exp = Lock.Encrypt(string.Empty + Mathf.RoundToInt((UserData.EncToDecInt(Hp) / 6.5f + 400)));
        }
        else
        {
            // From level 800 up, steeper exponents and a divisor of 12 raise attack and HP
            // further.
            minAtk = Lock.Encrypt(Mathf.RoundToInt((Mathf.Pow(level, 1.85f) / 12 + (level - 1) * 2.5f) * AstR).ToString());
            maxAtk =
                Lock.Encrypt((UserData.EncToDecInt(minAtk) +
                              Mathf.RoundToInt((Mathf.Pow(level, 1.75f) / 7 + (level - 1) * 2.5f) * AstR)).ToString());
            Hp = Lock.Encrypt(Mathf.RoundToInt(Mathf.Pow(level,1.45f)*20 * HstR).ToString());
            maxGold = Lock.Encrypt(Mathf.RoundToInt(int.Parse(levelRow[5]) * RdStR * 0.5f).ToString());
            Exp = Lock.Encrypt(string.Empty + Mathf.RoundToInt((UserData.EncToDecInt(Hp) / 6.5f + 400)));
        }
        #endregion
        MonsterData.Level = Lock.Encrypt("" + level);

        // The previous monster is destroyed before its replacement is instantiated.
        if (GameManager.instance.monster)
            Destroy(GameManager.instance.monster.gameObject);

        if(stageType == StageType.Boss)
        {
            GameManager.instance.monster = (Instantiate(Resources.Load<GameObject>("Monsters/Boss" + Model)) as GameObject).GetComponent<MonsterControl>();
            // Boss models 10-12 also get a "Body" attachment and a particle effect loaded by the
            // same model number.
            if(int.Parse(Model) > 9 && int.Parse(Model) < 13)
            {
                GameManager.instance.monster.AttachInfo("Body", Vector3.zero);
                GameManager.instance.monster.particle = (Instantiate(Resources.Load<GameObject>("Effects/_eff/CharN/Boss" + Model)) as GameObject);
            }
        }
        else
            GameManager.instance.monster = (Instantiate(Resources.Load<GameObject>("Monsters/Monster" + Model)) as GameObject).GetComponent<MonsterControl>();

        // Timings come from the level row. For ClearCount above 0, modTime is made equal to
        // baseTime and speed is set back to the default.
        Speed = Lock.Encrypt(levelRow[6]);
        badRegenTime = Lock.Encrypt(levelRow[7]);
        boomRegenTime = Lock.Encrypt(levelRow[8]);
        fastRegenTime = Lock.Encrypt(levelRow[9]);
        shieldRegenTime = Lock.Encrypt(levelRow[10]);
        scrapRegenTime = Lock.Encrypt(levelRow[11]);
        holeRegenTime = Lock.Encrypt(levelRow[12]);
        fastshieldRegenTime = Lock.Encrypt(levelRow[13]);
        baseTime = Lock.Encrypt(levelRow[14]);
        modTime = Lock.Encrypt(levelRow[15]);
        if (UserData.ClearCount > 0)
        {
            modTime = baseTime;
            Speed = Lock.Encrypt("0.3");
        }

        // From level 350 up, DeepAbyssSetting draws the flags and rescales the stats. It needs the
        // monster created above because it sets bloodSteal on it. Lower levels copy type-row
        // columns 4-18 as 15 flags, where "1" means true.
        if(level >= 350)
        {
            DeepAbyssSetting(level);
        }
        else
        {
            for (int i = 4; i < 19; i++)
            {
                if (typeRow[i] == "1") keyBoardEnableByStage.Add(true);
                else keyBoardEnableByStage.Add(false);
            }
        }

        // Passing false skips EventAttach, which only a restart performs.
        MonsterCreate(false);
    }

    private static void DeepAbyssSetting(int monsterLevel)
    {
        Dictionary<string, string> entry = new Dictionary<string, string>();

        if (monsterLevel >= 400)
        {
            // Level 400 and above draws from a different range of entries than 350-399.
            entry = DeepAbyssDB[UnityEngine.Random.Range(3, 6)];
        }
        else if(monsterLevel >= 350)
        {
            entry = DeepAbyssDB[UnityEngine.Random.Range(0, 3)];
        }

        bool[] flags = new bool[15];
        for(int i = 0; i < flags.Length; i++)
        {
            flags[i] = false;
        }
        // Flag 0 is always on. Common.RandomDraw is called with bounds 1,7 and 7,15, using the
        // entry's "normal" and "boss" counts, and every index it returns is switched on.
        flags[0] = true;

        List<int> NormalList = Common.RandomDraw(1, 7, int.Parse(entry["normal"]));
        List<int> BossList = Common.RandomDraw(7, 15, int.Parse(entry["boss"]));

        for(int i = 0; i < NormalList.Count; i++)
        {
            flags[NormalList[i]] = true;
        }

        for(int i = 0; i < BossList.Count; i++)
        {
            flags[BossList[i]] = true;
        }

        for(int i = 0; i < flags.Length; i++)
        {
            if (flags[i]) MonsterData.keyBoardEnableByStage.Add(true);
            else MonsterData.keyBoardEnableByStage.Add(false);
        }

        float minDmgRate;
        float maxDmgRate;
        float hpRate;

        // The entry's time and speed replace the values taken from the level row.
        baseTime = Lock.Encrypt(entry["time"]);
        modTime = Lock.Encrypt(entry["time"]);
        Speed = Lock.Encrypt(entry["speed"]);

        // A coin flip picks either weaker hits with more HP or harder hits with less. For example,
        // level 420 with a 0 roll multiplies attack by 0.9 and HP by 2.0.
        if(UnityEngine.Random.Range(0, 2) == 0)
        {
            if (monsterLevel >= 400)
            {
                minDmgRate = 0.9f;
                maxDmgRate = 0.9f;
                hpRate = 2.0f;
            }
            else
            {
                minDmgRate = 0.7f;
                maxDmgRate = 0.7f;
                hpRate = 1.4f;
            }
        }
        else
        {
            if (monsterLevel >= 400)
            {
                minDmgRate = 1.2f;
                maxDmgRate = 1.2f;
                hpRate = 1.5f;
            }
            else
            {
                minDmgRate = 1.2f;
                maxDmgRate = 1.2f;
                hpRate = 0.8f;
            }
            
        }

        // The rates multiply the stats already computed, while Exp keeps the value derived from HP
        // before this scaling.
        minAtk = Lock.Encrypt(Mathf.RoundToInt(UserData.EncToDecInt(minAtk) * minDmgRate).ToString());
        maxAtk = Lock.Encrypt(Mathf.RoundToInt(UserData.EncToDecInt(maxAtk) * maxDmgRate).ToString());
        Hp = Lock.Encrypt(Mathf.RoundToInt(UserData.EncToDecInt(Hp) * hpRate).ToString());

        // bloodSteal rises in steps with level: 0.10 from 350, 0.15 from 400, 0.20 from 450 and
        // 0.40 from 500.
        if(monsterLevel >= 500)
        {
            GameManager.instance.monster.bloodSteal = Lock.Encrypt("0.40");
        }
        else if(monsterLevel >= 450)
        {
            GameManager.instance.monster.bloodSteal = Lock.Encrypt("0.20");
        }
        else if(monsterLevel >= 400)
        {
            GameManager.instance.monster.bloodSteal = Lock.Encrypt("0.15");
        }
        else if(monsterLevel >= 350)
        {
            GameManager.instance.monster.bloodSteal = Lock.Encrypt("0.10");
        }
    }

    public static void MonsterCreate(bool restart = false)
    {
        GameManager.instance.monster.t_name.text = string.Empty;
        if (stageType == StageType.Boss)
		{
			// For bosses, Type has already lost its "b", so it parses. Numbers above 21 get the
			// "deepabyss" prefix and 13-21 get "abyss".
			if (int.Parse(Type) > 21) GameManager.instance.monster.t_name.text = Localization.Get("deepabyss") + " ";
			else if (int.Parse(Type) > 12) GameManager.instance.monster.t_name.text = Localization.Get("abyss") + " ";
		}
        if(stageType == StageType.Boss)
            GameManager.instance.monster.t_name.text += Localization.Get("bossname" + Model);
        else
            GameManager.instance.monster.t_name.text += Localization.Get("monstername" + Model);
        GameManager.instance.monster.gameObject.SetActive(true);
        GameManager.instance.monster.PlayAnimation("Wait", true);

        if (restart) GameManager.instance.monster.EventAttach();

        // Collecting and unloading after a monster swap lets assets of the destroyed monster be
        // released.
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}
