/*
 * Runs the enemy side of a battle: it binds the monster HUD widgets, rolls the monster's attacks
 * on the player character, reacts to hits and answers Spine animation events. Attack and Breath
 * both go through Damage, which drains the character's protective value before its HP. TakeDamage
 * and HpBarRefresh handle the monster's own HP, and HpBarRefresh starts Death and stage clear once
 * it is at or below zero. Stats are encrypted strings handled through EncToDecInt and EncPlus, and
 * the static damage field carries Damage's post-shield roll to the Combo event.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine;
using PathologicalGames;

public class MonsterControl : MonoBehaviour
{
    public SkeletonAnimation spine;
    public UIProgressBar pb_hp;
	public string currentHp;
	public KeyBoardManager.AttackType attackType;
    public UILabel t_atk;
    public UILabel t_hp;
    public UILabel t_Level;
    public UILabel t_Exp;
    public UILabel t_name;
    /// <summary>
    /// Encrypted fraction of dealt damage that heals this monster in Damage; 0 turns it off.
    /// </summary>
    public string bloodSteal = "0".Encrypt();

    public GameObject particle;
    string boneName;

    int hudCount = 0;
    int[] hudDamageArray;

    Vector3 startPos;

	/// <summary>
	/// Each named object must exist in the scene, since GameObject.Find returns null and the
	/// chained GetComponent call would then throw.
	/// </summary>
	void Awake () {
		spine = GetComponent<SkeletonAnimation>();
        pb_hp = GameObject.Find("PB_MonsterHp").GetComponent<UIProgressBar>();
        t_atk = GameObject.Find("T_MonsterAtk").GetComponent<UILabel>();
        t_Level = GameObject.Find("T_MonsterLevel").GetComponent<UILabel>();
        t_Exp = GameObject.Find("T_MonsterExp").GetComponent<UILabel>();
        t_name = GameObject.Find("T_MonsterName").GetComponent<UILabel>();
        t_hp = GameObject.Find("T_MonsterHp").GetComponent<UILabel>();
	}

	public void Start()
	{
		EventAttach();

        startPos = transform.position;
        t_Exp.text = "EXP : " + MonsterData.Exp.EncToDecInt();
        t_Level.text = "LV." + MonsterData.Level.EncToDecInt();
        // currentHp starts as the encrypted max HP, so a MonsterData.Hp of zero or less sends
        // HpBarRefresh straight into the death branch.
        currentHp = MonsterData.Hp;
        HpBarRefresh ();
        t_atk.text = MonsterData.minAtk.EncToDecInt() + " - " + MonsterData.maxAtk.EncToDecInt();
    }

	public void EventAttach()
	{
		spine.state.Event += Event;
	}

    void Update()
    {
        if (particle)
            BoneAttach();
    }

    private bool takeSkill;
    private bool playComboAni;

    public static int damage = 0;

    public void AttachInfo(string boneName, Vector3 offset)
    {
        this.boneName = boneName;
    }
    

    /// <summary>
    /// Adds the bone's world coordinates to the skeleton's position and pins z to 0.5; a skeleton
    /// at (1, 2, 0) with the bone at (0.3, 0.5) puts the particle at (1.3, 2.5, 0.5).
    /// </summary>
    void BoneAttach()
    {
        Vector3 offset = new Vector3();

        Vector3 skeletonPos = this.spine.transform.position;
        skeletonPos.z = 0.5f;

        offset.x = spine.skeleton.FindBone(boneName).WorldX;
        offset.y = spine.skeleton.FindBone(boneName).WorldY;

        particle.transform.position = offset + skeletonPos;
    }



	public void Event(Spine.AnimationState state, int trackIndex, Spine.Event e)
	{
		if (e.Data.ToString() == "Effect_0" && state.ToString() == "Combo")
        {
            // Only raids 1 and 2 have the fire breath: it spawns the breath effect parented here,
            // shakes the camera around (0, 0, -5) for 1.3 s and shows the damage rolled in Breath
            // as ten popups.
            if (RaidMapControl.SelectRaid == 1 || RaidMapControl.SelectRaid == 2)
            {
                spine.timeScale = 1.0f;
                SoundManager.PlaySFX("DragonFireBreath");
                fireBreath = Instantiate(Resources.Load<GameObject>("Effects/_eff/FireBreath")) as GameObject;
                fireBreath.GetComponent<FireBreathControl>().parent = this.transform;

                DOTween.Shake(() => new Vector3(0, 0, -5), pNewValue =>
                {
                    GameManager.instance.camera.transform.position = pNewValue;
                }, 1.3f, 0.05f, 10, 90, true).Play();
                int hudCount = 10;
                HudTextDamageSetting(false, hudCount, damage);
                StartCoroutine(HudText(hudCount, HudTextControl.AttackType.CriDamage, 0.3f, 0.1f));
            }
        }

        // Combo END clears playComboAni so PlayAnimation accepts other names again, then has the
        // character react and resets the combo.
        if (e.Data.ToString() == "END" && state.ToString() == "Combo")
        {
            playComboAni = false;
            if (RaidMapControl.SelectRaid == 1 || RaidMapControl.SelectRaid == 2)
            {
                GameManager.instance.raidData.GetComponent<FireBreathEvent>().ComeBack();
            }
            GameManager.instance.character.TakeDamage(true);
            GameManager.ComboReset();
        }
        // Also runs after the Combo END branch above; every END except Ending returns the monster
        // to a looping Wait at normal speed.
        if (e.Data.ToString() == "END" && state.ToString() != "Ending")
		{
			spine.loop = true;
            spine.timeScale = 1.0f;
            spine.AnimationName = "Wait";
            if (MonsterData.stageType == MonsterData.StageType.Boss && int.Parse(MonsterData.Type) > 9)
            {
                if (state.ToString() == "Death" && transform.GetChild(0))
                {
                    transform.GetChild(0).gameObject.SetActive(false);
                }
            }
        }
	}

    /// <summary>
    /// With animationOnly true only the attack animation plays, with no damage, shake or sound.
    /// </summary>
    public void Attack(bool powerful = false, bool animationOnly = false)
    {
        attackType = KeyBoardManager.AttackType.Normal;
        if (animationOnly == false)
        {
            DOTween.Shake(() => new Vector3(0, 0, -5), pNewValue =>
                {
                    GameManager.instance.camera.transform.position = pNewValue;
                }, 0.5f, 0.05f, 10, 90, true).Play();
            Damage(powerful);
            GameManager.instance.character.TakeDamage(powerful);
            GameManager.ComboReset();
            SoundManager.PlaySFX(MonsterData.attackSoundTrack);
        }


        if (spine.AnimationName.Contains("Combo"))
            return;

        spine.timeScale = 3.0f;
        // Integer Random.Range excludes the max, so this picks Attack_1, Attack_2 or Attack_3,
        // played at triple speed.
        spine.AnimationName = "Attack_" + Random.Range(1, 4);
    }


    GameObject fireBreath;
    /// <summary>
    /// Marks the hit as a skill so Damage uses the raid override and skips the hit reaction and
    /// popups; Damage runs before Combo starts so the static damage is ready when Effect_0 fires.
    /// </summary>
    public void Breath()
    {
        attackType = KeyBoardManager.AttackType.Skill;
        Damage(false);
            spine.AnimationName = string.Empty;
            spine.timeScale = 1.0f;
            PlayAnimation("Combo");
    }

    /// <summary>
    /// The roll includes maxAtk because the upper bound is raised by one; with min 10, max 20 and a
    /// powerful hit, a roll of 14 becomes (int)21.0 = 21. Tutorial then forces 1, and raid skills
    /// use a fixed value.
    /// </summary>
    public void Damage(bool powerful)
	{		
		CharacterControl ch = GameManager.instance.character;

        damage = UnityEngine.Random.Range(MonsterData.minAtk.EncToDecInt(), MonsterData.maxAtk.EncToDecInt() + 1);
        damage = (int)(damage * (powerful ? 1.5f : 1.0f));

        if (TutoControl.tuto)
            damage = 1;

        if (RaidMapControl.SelectRaid == 1 && attackType == KeyBoardManager.AttackType.Skill)
            damage = 99999;
        if (RaidMapControl.SelectRaid == 2 && attackType == KeyBoardManager.AttackType.Skill)
            damage = 499999;

		int origDamage = damage;

		// The shield absorbs first: protective 30 against 50 damage leaves 20 and calls
		// ch.Shield(), while protective 60 drops to 10 and nothing reaches HP. origDamage keeps
		// the pre-shield figure for the popup.
		if( ch.protective.EncToDecInt() > 0 )
		{
			if (ch.protective.EncToDecInt() >= damage)
			{
				ch.protective = ch.protective.EncPlus(-damage);
				damage = 0;
			}
			else
			{
				damage -= ch.protective.EncToDecInt();
				ch.Shield();
			}
		}

        // HP is not clamped and can go below zero; input turns off under 1 unless immortality is
        // enabled.
        ch.currentHp = ch.currentHp.EncPlus(-damage);      
		if(ch.currentHp.EncToDecInt() < 1 && GameManager.instance.ImmortalEnable == false)
		{
			GameManager.touchEnable = false;
		}

		if( damage > 0 && attackType != KeyBoardManager.AttackType.Skill)
		{
				if( ch.spine.AnimationName.Contains("Attack") == false &&
				    ch.spine.AnimationName.Contains("Combo") == false)
				{
					ch.spine.AnimationName = "Damage";
				}
                float bloodSteal = this.bloodSteal.EncToDecFloat();
                if (bloodSteal > 0)
                {

                    // Life steal uses post-shield damage: 20 damage with 0.25 steal heals this
                    // monster by 5 and refreshes its bar.
                    int lifeSteal = Mathf.RoundToInt(damage * bloodSteal);
                    this.currentHp = currentHp.EncPlus(lifeSteal);
                    HudTextControl healHud = PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>();
                    healHud.Spawn(lifeSteal, gameObject.transform.position, HudTextControl.AttackType.Heal, 1);
                    Transform lifeStealEffect = PoolManager.Pools["Effect"].Spawn("LifeSteal", 1.0f);
                    lifeStealEffect.transform.position = gameObject.transform.position;
                    HpBarRefresh();
                }
                Vector3 pos = ch.gameObject.transform.position;

                HudTextControl hud = PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>();
                hud.Spawn(origDamage, pos, powerful ? HudTextControl.AttackType.CriDamage : HudTextControl.AttackType.Damage, 0.8f);
                Transform ouch = PoolManager.Pools["Effect"].Spawn(MonsterData.ouch, (new Vector3(pos.x, pos.y + 0.1f, -1f)) + Random.insideUnitSphere * 0.12f, Quaternion.identity);
                PoolManager.Pools["Effect"].Despawn(ouch, 0.5f);
		}

	}


	/// <summary>
	/// Once Combo is requested, every other name is ignored until the Combo END event clears
	/// playComboAni.
	/// </summary>
	public void PlayAnimation(string name, bool loop = false)
	{
        if (name == "Combo")
            playComboAni = true;
        else if (name != "Combo" && playComboAni == true)
            return;

		spine.loop = loop;
		spine.AnimationName = name;
	}

    /// <summary>
    /// Does not change currentHp; it reacts to the value the caller has already set and remembers
    /// whether a skill caused it, for HpBarRefresh.
    /// </summary>
    public void TakeDamage(bool skill = false)
	{
        takeSkill = skill;
		if(currentHp.EncToDecInt() <= 0)
		{
            Time.timeScale = 0.5f;

            spine.timeScale = 1.0f;
	
			GameManager.instance.character.spine.timeScale = 1.0f;
		}
		else
		{
			// Reads the character's static damage to decide whether to flinch; normal hits play
			// the reaction at triple speed, skill hits at normal speed.
			if(CharacterControl.damage > 0)
			{
					if( skill == false )
					spine.timeScale = 3.0f;
					else
					spine.timeScale = 1.0f;

				PlayAnimation("Damage", false);

                if (MonsterData.stageType == MonsterData.StageType.Boss)
                    SoundManager.PlaySFX("mHit" + MonsterData.hitSoundTrack);
				DOTween.To(() => Quaternion.Euler(Vector3.zero), pNewValue => spine.transform.rotation = pNewValue, new Vector3(0, 0, -10), 0.15f).SetEase(Ease.InOutQuart).SetLoops(2, LoopType.Yoyo).Play();
			}   
		}

		HpBarRefresh();
	}

    private void HudTextDamageSetting(bool heal, int hudcount, int damage)
    {
        hudDamageArray = new int[hudcount];
        int remaining = damage;
        // Example: 1000 damage over 10 popups gives average 100; nine draws fall between 80 and
        // 119 and the last takes what remains, so the parts sum to the damage. hudcount must be at
        // least 1; with 1 the single entry is the whole damage.
        int average = remaining / hudcount;

        for (int i = 0; i < hudcount - 1; i++)
        {
            // Integer Range excludes the max, so values run from average-average/5 to
            // average+average/5-1. The remainder may be negative if the draws overshoot.
            hudDamageArray[i] = UnityEngine.Random.Range(average - (average / 5), average + (average / 5));
            remaining -= hudDamageArray[i];
        }
        hudDamageArray[hudDamageArray.Length - 1] = remaining;
    }

    /// <summary>
    /// Position is fixed before the delay; hudCount must not exceed the array, which a new
    /// HudTextDamageSetting call would replace mid-run.
    /// </summary>
    private IEnumerator HudText(int hudCount, HudTextControl.AttackType type, float startDelay, float interval)
    {
        Vector3 pos = type == HudTextControl.AttackType.Heal ? GameManager.instance.monster.gameObject.transform.position : GameManager.instance.character.gameObject.transform.position;
        yield return new WaitForSeconds(startDelay);

        for (int i = 0; i < hudCount; i++)
        {
            PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>().Spawn(hudDamageArray[i], pos, type, 1f);
            yield return new WaitForSeconds(interval);
        }
        yield return null;
    }

    /// <summary>
    /// Also the death check: it runs from Start, TakeDamage and life steal, and each call made
    /// while HP is at or below zero repeats the whole death branch, including StageClear.
    /// </summary>
    public void HpBarRefresh()
    {
        int currentHp = this.currentHp.EncToDecInt();
        int maxHp = MonsterData.Hp.EncToDecInt();

        if (currentHp <= 0)
        {
            if(takeSkill == true)
            {
                GameManager.gameResultSystem.comboFinish = true;
                PoolManager.Pools["Effect"].Spawn("HudText").GetComponent<HudTextControl>().Spawn(-6, GameManager.instance.monster.gameObject.transform.position, HudTextControl.AttackType.Critical, 1.5f);
            }
            else
            {
                GameManager.gameResultSystem.comboFinish = false;
            }
            
            Death();
            if (MonsterData.stageType == MonsterData.StageType.Boss)
                SoundManager.PlaySFX("mDie" + MonsterData.dieSoundTrack);
            Transform dieEffect = PoolManager.Pools["Effect"].Spawn("Die1");
            dieEffect.transform.position = new Vector3(0.256f, 0.13f, -1f);
            PoolManager.Pools["Effect"].Despawn(dieEffect, 2.0f);
            GameManager.gameResultSystem.StageClear();
            // Only the local is set to 0, so the bar and label show 0 rather than a negative
            // value; the stored currentHp keeps its value.
            currentHp = 0;
        }
        pb_hp.value = (float)currentHp / (float)maxHp;
		t_hp.text = currentHp + " / " + maxHp;
	}

    private void Death()
    {
        if (particle)
            Destroy(particle);
        // The named boss, before it has been cleared, plays a looping Ending, which Event never
        // resets to Wait, and shows the end effect at once.
        if (MonsterData.stageType == MonsterData.StageType.Boss && MonsterData.Type == GameResultSystem.JinBossType && UserData.BossClear == false)
        {
            spine.loop = true;
            PlayAnimation("Ending", true);
            RaidDeathEffect();
        }
        else
        {
            spine.loop = false;
            spine.AnimationName = "Death";
            // In raid battles the end effect appears 0.5 s after Death starts; Invoke finds
            // RaidDeathEffect by name.
            if (RaidData.RaidBattle)
                Invoke("RaidDeathEffect", 0.5f);
        }
    }

    private void RaidDeathEffect()
    {
        endingEffect = Instantiate(Resources.Load<GameObject>("Effects/_eff/CharN/UI_End")) as GameObject;
    }

    public GameObject endingEffect;
    public GameObject raidlight;
}
