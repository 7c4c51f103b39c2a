using UnityEngine;

/// <summary>
/// Raid counterpart of MonsterData, on the "RaidData" prefab that GameManager instantiates when a
/// raid starts. The dragon of each raid is set on the prefab (index 0 is raid 1, index 1 raid 2);
/// StageSetting copies it into MonsterData's statics, which the rest of the game reads, and
/// creates the dragon. The heroes that can still be sent in are tracked here too.
/// </summary>
public class RaidData : MonoBehaviour {

    public static bool RaidBattle = false;
    /// <summary>
    /// Encrypted bool per hero: owned and not yet sent into this raid.
    /// </summary>
    public static string[] EnableChar = new string[0];
    public static int EnableCount = 0;

    // Per raid (index SelectRaid - 1).
    public string[] bossType = new string[2];       // boss number, as MonsterData.Type ("type" names the component in a prefab)
    public string[] model = new string[2];          // Monsters/Boss<model>, "bossname<model>"
    public string[] sound = new string[2];          // suffix of the Ouch, Block and MonsterAttack sounds
    public int[] hitSound = new int[2];
    public int[] dieSound = new int[2];
    public int[] level = new int[2];
    public int[] hp = new int[2];
    public int[] minAtk = new int[2];
    public int[] maxAtk = new int[2];
    public int[] exp = new int[2];
    public float[] speed = new float[2];
    public float[] badRegenTime = new float[2];
    public float[] boomRegenTime = new float[2];
    public float[] fastRegenTime = new float[2];
    public float[] shieldRegenTime = new float[2];
    public float[] scrapRegenTime = new float[2];
    public float[] holeRegenTime = new float[2];
    public float[] fastShieldRegenTime = new float[2];
    public float[] fireRegenTime = new float[2];
    public float[] baseTime = new float[2];
    public float[] modTime = new float[2];
    /// <summary>
    /// One '1' or '0' per piece type: the fifteen of MonsterData.keyBoardEnableByStage, then the
    /// raid's own fire pieces at 15 to 17 (see GameManager.NormalKeyboardSetting).
    /// </summary>
    public string[] keyBoardEnable = new string[2];

    // The fire breath (FireBreathEvent): seconds between breaths, seconds to put one out, and the
    // number of fire pieces to hit and of X pieces to leave.
    public float[] breathInterval = new float[2];
    public float[] breathTime = new float[2];
    public int[] breathCount = new int[2];
    public int[] breathXCount = new int[2];

    public void StageSetting() {
        int raid = RaidMapControl.SelectRaid - 1;

        MonsterData.stageType = MonsterData.StageType.Boss;
        MonsterData.Type = bossType[raid];
        MonsterData.Model = model[raid];
        GameManager.instance.LastStage = true;

        MonsterData.Level = Lock.Encrypt(level[raid].ToString());
        MonsterData.Hp = Lock.Encrypt(hp[raid].ToString());
        MonsterData.minAtk = Lock.Encrypt(minAtk[raid].ToString());
        MonsterData.maxAtk = Lock.Encrypt(maxAtk[raid].ToString());
        MonsterData.Exp = Lock.Encrypt(exp[raid].ToString());
        // A raid pays gold from the dragon's HP (GameResultSystem.Reward), not from maxGold.
        MonsterData.maxGold = Lock.Encrypt("0");

        MonsterData.ouch = "Ouch" + sound[raid];
        MonsterData.block = "Block" + sound[raid];
        MonsterData.attackSoundTrack = "MonsterAttack" + sound[raid];
        MonsterData.hitSoundTrack = hitSound[raid];
        MonsterData.dieSoundTrack = dieSound[raid];

        MonsterData.Speed = Lock.Encrypt(speed[raid].ToString());
        MonsterData.badRegenTime = Lock.Encrypt(badRegenTime[raid].ToString());
        MonsterData.boomRegenTime = Lock.Encrypt(boomRegenTime[raid].ToString());
        MonsterData.fastRegenTime = Lock.Encrypt(fastRegenTime[raid].ToString());
        MonsterData.shieldRegenTime = Lock.Encrypt(shieldRegenTime[raid].ToString());
        MonsterData.scrapRegenTime = Lock.Encrypt(scrapRegenTime[raid].ToString());
        MonsterData.holeRegenTime = Lock.Encrypt(holeRegenTime[raid].ToString());
        MonsterData.fastshieldRegenTime = Lock.Encrypt(fastShieldRegenTime[raid].ToString());
        MonsterData.fireRegenTime = Lock.Encrypt(fireRegenTime[raid].ToString());
        MonsterData.baseTime = Lock.Encrypt(baseTime[raid].ToString());
        MonsterData.modTime = Lock.Encrypt(modTime[raid].ToString());

        // NormalKeyboardSetting starts a fire task for every entry from 15 on, so the list stops at
        // the last fire piece this raid has.
        string flags = keyBoardEnable[raid];
        int count = 15;
        for (int i = 15; i < flags.Length && i < 18; i++) {
            if (flags[i] == '1') {
                count = i + 1;
            }
        }
        MonsterData.keyBoardEnableByStage.Clear();
        for (int i = 0; i < count; i++) {
            MonsterData.keyBoardEnableByStage.Add(i < flags.Length && flags[i] == '1');
        }

        EnableCount = EnableCharInit();

        if (GameManager.instance.monster) {
            Destroy(GameManager.instance.monster.gameObject);
        }
        GameManager.instance.monster = (Instantiate(Resources.Load<GameObject>("Monsters/Boss" + MonsterData.Model)) as GameObject).GetComponent<MonsterControl>();
        MonsterCreate(false);
    }

    /// <summary>
    /// Shows the dragon ready to fight; on a restart (a hero sent in after a defeat) its event
    /// handler is attached again, once. Its HP stays as the last hero left it.
    /// </summary>
    public static void MonsterCreate(bool restart) {
        MonsterControl monster = GameManager.instance.monster;
        monster.t_name.text = Localization.Get("bossname" + MonsterData.Model);
        monster.gameObject.SetActive(true);
        monster.PlayAnimation("Wait", true);

        if (restart) {
            monster.spine.state.Event -= monster.Event;
            monster.EventAttach();
        }
    }

    /// <summary>
    /// Every owned hero may be sent in, except the one now fighting. Returns how many that is.
    /// </summary>
    public static int EnableCharInit() {
        int count = 0;
        EnableChar = new string[UserData.charInfo.Length];
        for (int i = 0; i < EnableChar.Length; i++) {
            bool enable = UserData.EnctoDecBool(UserData.charInfo[i].own) && i != UserData.SelectCharacter;
            EnableChar[i] = enable ? Common.True : Common.False;
            if (enable) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Replaces the fighting hero with UserData.SelectCharacter (the one just sent in); GameManager
    /// then restarts the fight with it.
    /// </summary>
    public static void CharacterChange() {
        GameManager game = GameManager.instance;
        Destroy(game.character.gameObject);
        game.character = ((GameObject)Instantiate(Resources.Load<GameObject>("Characters/Character" + UserData.SelectCharacter))).GetComponent<CharacterControl>();
    }
}
