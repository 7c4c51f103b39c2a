/*
 * Drives the player character in the "Game" scene: it rolls normal, critical and skill damage,
 * subtracts it from the monster's hp, shows floating damage and heal numbers, and keeps the
 * player's own hp, shield value and hp bar in step. Awake subscribes Event to the Spine animation
 * state, so skill effects, sounds and hud numbers happen when the animation reaches its Effect_0,
 * Effect_1 and END events, while the damage itself is already applied when Attack, AttackCritical
 * or Skill1 runs. Damage leaves its result in the static damage and heal fields, which Event and
 * HudTextSetting read later. Hp and shield values are kept as encrypted strings and read back
 * through UserData helpers. HpBarRefresh is the step that clamps hp, triggers death or the
 * immortal save, and redraws the bar.
 */
using System.Collections;
using System.Globalization;
using DG.Tweening;
using PathologicalGames;
using UnityEngine;
using Spine;
using ES2Internal;
using Event=Spine.Event;
using AnimationState = Spine.AnimationState;
using Random = UnityEngine.Random;

public class CharacterControl : MonoBehaviour
{
    public SkeletonAnimation spine;
    public UIProgressBar pb_hp;
    public string currentHp;
    public KeyBoardManager.AttackType attackType;
    public SkillType skillType;

    /// <summary>
    /// Extra shield points added to the hp text; Heal sets it when hp is already full and Shield
    /// resets it to zero.
    /// </summary>
    public string protective = Lock.Encrypt("0");

    /// <summary>
    /// Init parses this from column 0 of the selected character's attribute row; numbering starts
    /// at 1, so a parsed 1 is Normal and 5 is BloodSucking.
    /// </summary>
    public enum SkillType
    {
        Normal =1,
        Heal,
        Stun,
        Single,
        BloodSucking
    }

    public UILabel t_atk;
    public UILabel t_Level;
    public UILabel t_Exp;
    public UILabel t_evasion;
    public UILabel t_critical;
    public UILabel t_criticalpower;
    public UILabel t_hp;
    
    public GameObject[] weaponEffect = new GameObject[3];

    /// <summary>
    /// Result of the last Damage call, shared statically; Event reads it later to decide whether to
    /// show skill numbers.
    /// </summary>
    public static int damage = 0;
    /// <summary>
    /// Reset to 0 on every skill roll and filled only for Heal and BloodSucking skills.
    /// </summary>
    public static int heal = 0;

    public static float stun = 0;

    private enum Gender
    {
        Male=0,
        Female,
        Elder
    }
    private Gender gender;

    /// <summary>
    /// Number of floating numbers on the first and second skill hit, read in Start from attribute
    /// columns 9 and 10; hudDamageArray holds their values.
    /// </summary>
    int hudCount1 = 0;
    int hudCount2 = 0;
    int[] hudDamageArray;

    /// <summary>
    /// Only in the "Game" scene are the UI references looked up and Event subscribed; elsewhere
    /// these fields keep whatever was assigned on the component.
    /// </summary>
    void Awake()
    {
        if (Application.loadedLevelName == "Game")
        {
            spine = GetComponent<SkeletonAnimation>();
            spine.state.Event += Event;

            pb_hp = GameObject.Find("PB_UserHp").GetComponent<UIProgressBar>();
            t_atk = GameObject.Find("T_UserAtk").GetComponent<UILabel>();
            t_Level = GameObject.Find("T_UserLevel").GetComponent<UILabel>();
            t_Exp = GameObject.Find("T_UserExp").GetComponent<UILabel>();

            t_evasion = GameObject.Find("T_UserEvasion").GetComponent<UILabel>();
            t_critical = GameObject.Find("T_UserCritical").GetComponent<UILabel>();
            t_criticalpower = GameObject.Find("T_UserCriticalPower").GetComponent<UILabel>();
            t_hp = GameObject.Find("T_UserHp").GetComponent<UILabel>();
            // Hp starts at full max hp.
            currentHp = Lock.Encrypt(UserData.GetHp()+string.Empty);
        }
    }

    private Vector3 startPos;

    void Start()
    {
        // Rest position the knock-back tween in TakeDamage starts from.
        startPos = transform.position;
        if (Application.loadedLevelName == "Game")
        {
            Init();
        }
        
        // Gender only picks the hit sound in TakeDamage; character 8 maps to Elder, so "Hit2"
        // plays.
        var characterIndex = UserData.SelectCharacter;
        if (characterIndex == 1 || characterIndex == 2 || characterIndex == 4 || characterIndex == 5 || characterIndex == 7 || characterIndex == 14)
        {
            gender = Gender.Female;
        }else if (characterIndex == 8 || characterIndex == 13)
        {
            gender = Gender.Elder;
        }
        else
        {
            gender = Gender.Male;
        }

        
        // Parsed in every scene, so the selected character's attribute row must have entries at
        // indices 9 and 10.
        hudCount1 = int.Parse(UserData.characterAttribute[UserData.SelectCharacter][9]);
        hudCount2 = int.Parse(UserData.characterAttribute[UserData.SelectCharacter][10]);
    }

    public void PlayAnimation(string name, bool loop=false)
    {
        spine.loop = loop;
        spine.AnimationName = name;
    }

    public void StatusReset()
    {
        GameManager.ComboReset();
        GameManager.instance.Silent();
    }

   /// <summary>
   /// Tutorial variant of Event: same shake, effects and sounds, but no hud numbers, skill side
   /// effects or combo reset, and it handles no Attack events.
   /// </summary>
   public void TutoEvent(AnimationState state, int trackIndex,Event e)
    {
        if (state.ToString().Contains("Combo") && e.Data.ToString().Contains("Effect"))
        {
            //술킬 이펙트 나오기 전
            DOTween.Shake(() => new Vector3(0, 0, -5), x => GameManager.instance.camera.transform.position = x, 0.5f, 0.1f, 10).Play();

            // Combo above 19 gives effect offset 4, above 9 gives 2, otherwise 0; combo 15 spawns
            // Skill2 on the first hit and Skill3 on the second.
            int SpawnNum = 0;
            if (UserData.EncToDecInt(GameManager.combo) > 19)
            {
                SpawnNum = 4;
            }
            else if (UserData.EncToDecInt(GameManager.combo) > 9)
            {
                SpawnNum = 2;
            }

            if (e.Data.ToString() == "Effect_0")
            {
                //스킬 이펙트 펑!

                
                try
                {
                    StartCoroutine(AttackEffect("Skill" + (SpawnNum+0)));
                    SoundManager.PlaySFX("Skill" + UserData.SelectCharacter+"-1");

                }
                catch
                {
                }
            }
            else if (e.Data.ToString() == "Effect_1")
            {
                StartCoroutine(AttackEffect("Skill" + (SpawnNum + 1)));
                SoundManager.PlaySFX("Skill" + UserData.SelectCharacter + "-2");
                // Input is re-enabled on the second skill hit.
                GameManager.touchEnable = true;
                GameManager.instance.monster.TakeDamage();
            }
        }

        if (e.Data.ToString() == "END")
        {
            spine.loop = true;
            spine.timeScale = 1;
            spine.AnimationName = "Wait";
            GameManager.instance.comboBlackBG.SetActive(false);
        }
    }

    public void Event(AnimationState state, int trackIndex, Event e)
    {
        // The last character of the state's text names the attack variant, so a state ending in
        // Attack_3 spawns "Atk3"; hp was already reduced in Damage.
        if (state.ToString().Contains("Attack") && e.Data.ToString().Contains("Effect_0"))
        {
            StartCoroutine(AttackEffect("Atk"+state.ToString().Substring(state.ToString().Length-1,1)));
            GameManager.instance.monster.TakeDamage();
        }
        if (state.ToString().Contains("Combo") && e.Data.ToString().Contains("Effect"))
        {
            // Short camera shake on each skill effect event.
            DOTween.Shake(() => new Vector3(0, 0, -5), x => GameManager.instance.camera.transform.position = x, 0.5f, 0.1f, 10).Play();

            // The combo read here also sets stun time and knock-back distance below.
            var combo = UserData.EncToDecFloat(GameManager.combo);
            int SpawnNum = 0;
            if (combo > 19)
            {
                SpawnNum = 4;
            }
            else if (combo > 9)
            {
                SpawnNum = 2;
            }	

            if (e.Data.ToString() == "Effect_0")
            {
                
                // Anything thrown during the first hit is swallowed, so the second hit and END
                // still run.
                try
                {
                    StartCoroutine(AttackEffect("Skill" + (SpawnNum + 0)));
                    SoundManager.PlaySFX("Skill" + UserData.SelectCharacter+"-1");
                    // Splits damage, or heal for Heal skills, into all hudCount1 + hudCount2
                    // numbers now; this hit shows indices 0 to hudCount1 and Effect_1 shows the
                    // rest.
                    HudTextSetting(skillType == SkillType.Heal);
                    // Heal skills set damage to 0 in Damage, so only the heal branch shows for
                    // them.
                    if (hudCount1 > 0 && damage > 0)
                    {
                        StartCoroutine(HudText(0, hudCount1, HudTextControl.AttackType.Skill));
                    }  
                    if (hudCount1 > 0 && skillType == SkillType.Heal)
                    {
                        StartCoroutine(HudText(0, hudCount1,HudTextControl.AttackType.Heal));
                    }  


                    // The monster flinches at triple speed unless it is playing its own Combo.
                    if (skillType != SkillType.Heal && GameManager.instance.monster.spine.AnimationName != "Combo")
                    {
                        GameManager.instance.monster.spine.timeScale = 3f;
                        GameManager.instance.monster.PlayAnimation("Damage");
                    }
                }
                catch
                {
                }

               
            }
            else if (e.Data.ToString() == "Effect_1")
            {

                StartCoroutine(AttackEffect("Skill" + (SpawnNum + 1)));
                SoundManager.PlaySFX("Skill" + UserData.SelectCharacter + "-2");


                GameManager.touchEnable = true;

                // Keyboard stays stopped for combo / 5 seconds, capped at 3: combo 10 gives 2 s,
                // combo 20 gives 3 s; Stun releases it.
                if (skillType == SkillType.Stun)
                {
                    KeyBoardManager.stop = true;
                    var stunTime = combo / 5;
                    if (stunTime > 3)
                    {
                        stunTime = 3;
                    }
                    Invoke("Stun",stunTime);
                }
                else
                {
                    //키보드 다시 잡기
                    GameManager.instance.KeyBoardUnPause();
                    KeyBoardManager.stop = false;
                }

                GameObject[] nagativeKeyBoards = GameObject.FindGameObjectsWithTag("NagativeKeyBoard");

                // Non-stun skills push every negative keyboard back by 0.1 to 0.15 plus 0.03 per
                // combo point, counting at most 20, so combo 20 adds 0.6.
                if (skillType != SkillType.Stun)
                {
                    foreach(var kb in nagativeKeyBoards)
                    {
                        kb.GetComponent<KeyBoardControl>().KnockBack(Random.Range(0.1f,0.15f)+ ((combo > 20 ? 20 : combo) * 0.03f));
                    }
                }

                // Single removes negative shield keyboards, or, while the power skill flag is on,
                // every keyboard whose type name lacks "Boss".
                if (skillType == SkillType.Single)
                {
                    foreach (var kb in nagativeKeyBoards)
                    {
                        var kbc = kb.GetComponent<KeyBoardControl>();
                        var powerSkill = UserData.EnctoDecBool(GameManager.powerSkill);
                        if (!powerSkill)
                        {
                            if (kbc.type == KeyBoardManager.Type.NagativeShield || kbc.type == KeyBoardManager.Type.NagativeFastShield)
                            {
                                kbc.Disapeear(false);
                            }
                        }
                        else
                        {
                            if (!kbc.type.ToString().Contains("Boss"))
                            {
                                kbc.Disapeear(false);
                            }
                        }
                    }
                }

                // Invoke finds the method by name, so PowerSkillOff must keep that name.
                Invoke("PowerSkillOff",0.4f);
                
                if (skillType == SkillType.Heal)
                {
                    Heal(heal);
                    // Remaining heal numbers appear at the character.
                    StartCoroutine(HudText(hudCount1, hudCount1 + hudCount2, HudTextControl.AttackType.Heal));
                }else if (skillType == SkillType.BloodSucking)
                {
                    BloodSucking(heal);
                }

                if (damage>0)
                {
                    StartCoroutine(HudText(hudCount1, hudCount1+hudCount2, HudTextControl.AttackType.Skill));
                }

                // Plays the monster's heavy hit reaction and resets the combo, so the next skill
                // starts scaling from 0.
                GameManager.instance.monster.TakeDamage(true);
                GameManager.ComboReset();
            }
        }

        // END returns to a looping Wait at normal speed and hides the dark background Skill1
        // turned on.
        if (e.Data.ToString() == "END")
        {
            spine.timeScale = 1;
            PlayAnimation("Wait",true);
            GameManager.instance.comboBlackBG.SetActive(false);
        }
    }

    void PowerSkillOff()
    {
        GameManager.powerSkill = Common.False;
    }

    /// <summary>
    /// Splits the total into hudCount1 + hudCount2 pieces, each random within about 20% of the
    /// average, and the last piece takes whatever remains so the pieces add up exactly. Damage 100
    /// over 5 pieces: average 20, the first four fall in 16 to 23 (integer Random.Range excludes
    /// its maximum), e.g. they sum to 80 and the last gets 20.
    /// </summary>
    private void HudTextSetting(bool heal = false)
    {
        var totalCount = hudCount1+hudCount2;
        hudDamageArray = null;
        hudDamageArray = new int[totalCount];
        
        // This local shadows the static field, so only the copy is reduced.
        var damage = CharacterControl.damage;
        if (heal)
        {
            damage = CharacterControl.heal;
        }
       

        var averageDamage = damage/totalCount;
        
        for (int i = 0; i < totalCount-1; i++)
        {
            hudDamageArray[i] = Random.Range(averageDamage-(averageDamage/5),averageDamage+(averageDamage/5));
            damage -= hudDamageArray[i];
        }
        
        hudDamageArray[hudDamageArray.Length-1] = damage;
        
    }
    /// <summary>
    /// Spawns one pooled number per index from start up to end, 0.2 s apart, at the monster for
    /// damage or at the character for heal; hudDamageArray must already be filled by
    /// HudTextSetting.
    /// </summary>
    private IEnumerator HudText(int start, int end,HudTextControl.AttackType type = HudTextControl.AttackType.Skill)
    {
        var pos = type != HudTextControl.AttackType.Heal
            ? GameManager.instance.monster.gameObject.transform.position
            : GameManager.instance.character.gameObject.transform.position;
        for (int i = start; i< end; i++)
        {
            PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>().Spawn(hudDamageArray[i], pos, type);

            yield return new WaitForSeconds(0.2f);
        }

        yield return null;
    }

    public void HpMax()
    {
        currentHp =  Lock.Encrypt(UserData.GetHp()+string.Empty);
    }

    /// <summary>
    /// Refreshes level, exp and stat labels and the skill type from UserData; Start calls it in the
    /// Game scene.
    /// </summary>
    public void Init()
    {
        var levelExp = UserData.UserLevelExpDemandExp();
        t_Level.text = ("LV."+levelExp[0]);
        // Level 300 shows 0 to next; otherwise levelExp[2] - levelExp[1] is the exp still needed.
        if (levelExp[0] == 300)
        {
            t_Exp.text = "Next : "+0;
        }
        else
        {
            t_Exp.text = "Next : "+(levelExp[2] - levelExp[1]);
        }
        MainManager.Refresh();
            
            
        // A positive agoMaxHP is the previous max hp; current hp rises by the gain, e.g. max 500
        // to 600 adds 100, then the marker is cleared.
        if (agoMaxHP > 0)
        {
            var plusHp = UserData.GetHp() -  agoMaxHP;
            UserData.EncPlus(ref currentHp,plusHp);
            agoMaxHP = 0;
        }
        
        // Colour tags: yellow base attack range, green bonus from equipment, artifacts and
        // overcome.
        t_atk.text =( "[ffff00]"+ UserData.GetMinAtk() +" - "+ UserData.GetMaxAtk()+ "[-] [00ff00](+"+ (UserData.equipItem.MinAtk(true)+Artifact.Atk() + UserData.charInfo[UserData.SelectCharacter].overcome.Atk())+")[-]");
        
        t_critical.text = " ";
        t_critical.text += string.Format("{0:N1}",UserData.GetCri()) + "% [00ff00](+"+(UserData.equipItem.Cri(true)+Artifact.Cri() + UserData.charInfo[UserData.SelectCharacter].overcome.Cri())+")[-]";
        t_criticalpower.text = " ";
        t_criticalpower.text += string.Format("{0:N1}",UserData.GetCp()) + "% [00ff00](+"+(UserData.equipItem.Cp(true)+Artifact.Cp() + UserData.charInfo[UserData.SelectCharacter].overcome.Cp())+")[-]";
        t_evasion.text = " ";
        t_evasion.text += UserData.GetEvs() +"% [00ff00](+"+ (UserData.equipItem.Evs(true)+Artifact.Evs()+ UserData.charInfo[UserData.SelectCharacter].overcome.Evs()) +")[-]";   

        skillType = (SkillType)int.Parse(UserData.characterAttribute[UserData.SelectCharacter][0]);

        HpBarRefresh();
    }


    /// <summary>
    /// Spawns the named effect from the CharEffect pool and schedules its despawn after 2 s.
    /// </summary>
    IEnumerator AttackEffect(string effectName)
    {
        var effect = PoolManager.Pools["CharEffect"].Spawn(effectName);
        PoolManager.Pools["CharEffect"].Despawn(effect, 2f);
        yield return null;
    }

    /// <summary>
    /// Damage lands at once; the animation only shows it. Random.Range(1, 4) picks 1 to 3, and the
    /// name is cleared first so assigning Attack_n is always a change, even when n repeats.
    /// </summary>
    public void Attack()
    {
        attackType = KeyBoardManager.AttackType.Normal;
        var attackNum = Random.Range(1, 4);
        Damage();
        spine.timeScale = 3;
        spine.AnimationName = string.Empty;
        spine.AnimationName = "Attack_" + attackNum;
        
    }

    public void AttackCritical()
    {
        attackType = KeyBoardManager.AttackType.Critical;
        var attackNum = Random.Range(1, 4);
        Damage();
        spine.timeScale = 3;
        spine.AnimationName = string.Empty;
        spine.AnimationName = "Attack_" + attackNum;
    }

    /// <summary>
    /// Damage is rolled here, while effects, numbers and knock-back wait for the Combo animation's
    /// events.
    /// </summary>
    public void Skill1()
    {
        GameManager.instance.comboBlackBG.SetActive(true);
        spine.timeScale = 1;
        attackType = KeyBoardManager.AttackType.Skill;
        Damage();
        
        if (skillType == SkillType.Stun)
        {
            // A stun release still pending from an earlier skill is cancelled; this skill's
            // Effect_1 schedules its own.
            CancelInvoke("Stun");
        }
        
        spine.AnimationName = "Combo";
    }

    /// <summary>
    /// Normal uses the roll as is; critical scales it by Cp percent, e.g. 100 at Cp 150 gives 150;
    /// skill scales by (combo + 5)^2 * 0.016 times attribute column 1, so combo 10 gives 225 *
    /// 0.016 = 3.6 times the roll. BloodSucking also heals 60% of that amount; Heal moves it all to
    /// heal.
    /// </summary>
    public void Damage()
    {
        var minAtk = UserData.GetMinAtk();
        var maxAtk = UserData.GetMaxAtk();
        int rand = 0;

        if (attackType != KeyBoardManager.AttackType.Skill)
        {
            rand = Random.Range(minAtk, maxAtk + 1);
        }
        else
        {
            // Skills roll in the upper half of the range: min 10, max 20 gives 15 to 20.
            rand = Random.Range((maxAtk - minAtk) / 2 + minAtk, maxAtk + 1);
        }

        float upperHudValue=1f;

        
        if (attackType == KeyBoardManager.AttackType.Normal)
        {
            damage = rand;
        }
        else if (attackType == KeyBoardManager.AttackType.Critical)
        {
            damage = (int)(((rand * UserData.GetCp()) * 0.01f));
            upperHudValue = 1.2f;
        }
        else if (attackType == KeyBoardManager.AttackType.Skill)
        {
            var currentType = skillType;
            damage = Mathf.RoundToInt((rand * (Mathf.Pow(UserData.EncToDecFloat(GameManager.combo)+5, 2) * 0.016f)) * float.Parse(UserData.characterAttribute[UserData.SelectCharacter][1], CultureInfo.InvariantCulture));
            heal = 0;
            if(currentType == SkillType.Heal)
            {
                heal = Mathf.RoundToInt((rand * (Mathf.Pow(UserData.EncToDecFloat(GameManager.combo)+5, 2) * 0.016f)) * float.Parse(UserData.characterAttribute[UserData.SelectCharacter][1], CultureInfo.InvariantCulture));
                damage = 0;
            }
            else if (currentType == SkillType.BloodSucking)
            {
                heal = Mathf.RoundToInt((rand * (Mathf.Pow(UserData.EncToDecFloat(GameManager.combo)+5, 2) * 0.016f)) * float.Parse(UserData.characterAttribute[UserData.SelectCharacter][1], CultureInfo.InvariantCulture)*0.6f);
            }
            
            upperHudValue = 1.2f;
        }


        //튜토리얼 공격력 고정
        if (TutoControl.tuto)
        {
            damage = 2;
        }

        // Monster hp drops before any animation plays.
        GameManager.instance.monster.currentHp =
            UserData.EncPlus(GameManager.instance.monster.currentHp, -damage);

        // Input stops once the monster's hp is below 1.
        if (UserData.EncToDecInt(GameManager.instance.monster.currentHp) < 1)
        {
            GameManager.touchEnable = false;
        }
        
        
       

        // Skill numbers are shown later by Event, so only normal and critical hits spawn one here.
        if (damage > 0 && attackType != KeyBoardManager.AttackType.Skill)
        {
            PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>()
                .Spawn(damage, GameManager.instance.monster.gameObject.transform.position, attackType == KeyBoardManager.AttackType.Normal ? HudTextControl.AttackType.Normal : HudTextControl.AttackType.Critical,upperHudValue);

            if (UserData.inapplist.BloodStealBonus)
            {
                // Blood steal bonus heals a quarter of the hit, rounded down: 103 damage heals 25.
                var hpAmount = damage/4;
                currentHp = UserData.EncPlus(currentHp,hpAmount);
                PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>()
                    .Spawn(hpAmount, GameManager.instance.character.gameObject.transform.position, HudTextControl.AttackType.Heal);

                PoolManager.Pools["Effect"].Spawn("LifeSteal", 1);
                HpBarRefresh();
            }

        }
    }

    /// <summary>
    /// At zero hp without immortality the game runs at half speed so the death plays out; otherwise
    /// both skeletons run at triple speed. The flinch only plays when the monster did damage and
    /// the character is not mid attack or combo.
    /// </summary>
    public void TakeDamage(bool powerful = false)
    {
        if (UserData.EncToDecInt(currentHp) <= 0 && !GameManager.instance.ImmortalEnable)
        {
            Time.timeScale = 0.5f;
            spine.timeScale = 1;
            GameManager.instance.monster.spine.timeScale = 1;
        }
        else
        {
            spine.timeScale = 3;
            GameManager.instance.monster.spine.timeScale = 3;
        }

        if (MonsterControl.damage > 0 && !GameManager.instance.character.spine.AnimationName.Contains("Attack") && !GameManager.instance.character.spine.AnimationName.Contains("Combo"))
        {
            spine.AnimationName = "Damage";
            // Both tweens go out and come back once through the Yoyo loop, ending at the rest
            // pose.
            DOTween.To(() => startPos, x => spine.transform.position = x,
                new Vector3(-0.31f, -0.06f, 0), 0.15f).SetEase(Ease.InQuart).SetLoops(2, LoopType.Yoyo).Play();
            DOTween.To(() => Quaternion.Euler(Vector3.zero), x => spine.transform.rotation = x,
            new Vector3(0, 0, 10), 0.15f).SetEase(Ease.InOutQuart).SetLoops(2, LoopType.Yoyo).Play();


            SoundManager.PlaySFX("Hit" + (int)gender);
        }

        HpBarRefresh();
    }

    /// <summary>
    /// At full hp the heal becomes a shield worth half of it, replacing any earlier value;
    /// otherwise it is added to hp and HpBarRefresh clamps any excess. Each call restarts a 5 s
    /// timer after which Shield removes it.
    /// </summary>
    public void Heal(int heal)
    {
        CancelInvoke("Shield");
        Invoke("Shield",5.0f);
        if (UserData.EncToDecInt(currentHp) == UserData.GetHp())
        {
            if (!PoolManager.Pools["Effect"].IsSpawned(shield))
            {
                shield = PoolManager.Pools["Effect"].Spawn("Shield");
            }
           
            protective = Lock.Encrypt("" + heal / 2);
        }
        else
        {
            currentHp = UserData.EncPlus(currentHp, heal);
        }
        HpBarRefresh();
    }

    public int agoMaxHP =0;
    private Transform shield;

    /// <summary>
    /// Invoked by name from Heal, so the name must stay; despawns the shield effect and zeroes
    /// protective.
    /// </summary>
    public void Shield()
    {

        if (shield)
        {
             PoolManager.Pools["Effect"].Despawn(shield);
        }
        protective = Lock.Encrypt("0");
        HpBarRefresh();
    }

    public void BloodSucking(int heal)
    {
        
        PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>()
            .Spawn(heal, GameManager.instance.character.gameObject.transform.position, HudTextControl.AttackType.Heal);
        
        currentHp = UserData.EncPlus(currentHp, heal);

        HpBarRefresh();
    }

    /// <summary>
    /// Hp at or below 0 either kills the character and starts the stage-over routine, or, if
    /// immortality is on, uses it up and leaves 1 hp. Hp over max resets to max before the bar and
    /// text, which adds the shield, are drawn.
    /// </summary>
    public void HpBarRefresh()
    {
        var currentHpCalc = UserData.EncToDecInt(currentHp);
        var maxHp = UserData.GetHp();
        if (currentHpCalc <= 0 && !GameManager.instance.ImmortalEnable)
        {
            spine.loop = false;
            spine.timeScale = 1;
            spine.AnimationName = "Death";

            PoolManager.Pools["Effect"].Spawn("Die1", 2);
            GameManager.instance.StopAllCoroutines();
            GameManager.gameResultSystem.StartCoroutine("StageOver");
			if (GameManager.instance.raidData)
			{
				GameManager.instance.raidData.GetComponent<FireBreathEvent>().AllStop();
			}
            currentHpCalc = 0;
        }
        else if (currentHpCalc <= 0 && GameManager.instance.ImmortalEnable)
        {
            GameManager.instance.ImmortalEnable = false;
            currentHp = Lock.Encrypt("1");
            currentHpCalc = 1;
        }

        if (currentHpCalc > maxHp)
        {
            HpMax();
            currentHpCalc = maxHp;
        }

        pb_hp.value = (float)(currentHpCalc) / (float)maxHp;
        t_hp.text = (currentHpCalc + UserData.EncToDecInt(protective)) + " / " + maxHp;
    }

    /// <summary>
    /// Invoked by name after a stun skill; the keyboard unpauses only while input is still enabled,
    /// so not after the monster's hp has dropped below 1.
    /// </summary>
    void Stun()
    {
        KeyBoardManager.stop = false;
        if (GameManager.touchEnable)
        {
            GameManager.instance.KeyBoardUnPause();
        }
    }

    /// <summary>
    /// Sets the Lose situation for the main scene, plays the backward belt sound, and loads "Main"
    /// after 1 s.
    /// </summary>
    void BlackHoleComplete()
    {
        SoundManager.StopSFXObject(GameManager.LoopSound);
        
        SoundManager.PlaySFX("BeltBackward", false, 0.2f, float.MaxValue, float.MaxValue);
        
        MainManager.situ = HelpPopup.Situation.Lose;
        Invoke("LoadLevel", 1f);
    }

    void LoadLevel()
    {
        Application.LoadLevel("Main");
    }
}
