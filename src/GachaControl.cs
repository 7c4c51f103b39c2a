/*
 * Decides one gacha reward as soon as the scene starts, then plays the reveal and opens a popup
 * for it. Start picks the reward through Char, Draw or PowerStone. Those set the instance field
 * product, and the static select and already fields that other code can read. The castle drop
 * tween leads to CastleShakeStart. AnimationStart then opens the doors and invokes Gacha after one
 * second, which shows the prize and schedules Reward three seconds later. Skip, enabled after two
 * seconds, runs Reward at once.
 */
using UnityEngine;
using DG.Tweening;

public class GachaControl : MonoBehaviour
{
    /// <summary>
    /// Static and stored encrypted; holds the drawn character index as text, which Gacha decrypts
    /// to build the prefab path.
    /// </summary>
    public static string select = Lock.Encrypt("0");
    public static string already = Lock.Encrypt("false");
    public static string gachaGold = Lock.Encrypt("500");

    public GameObject castle;
    public GameObject leftdoor;
    public GameObject rightdoor;
    public GameObject light;
    public GameObject backlight;
    GameObject character;

    public tk2dSprite stone;

    public GameObject click;

    /// <summary>
    /// Either "char" or "stone" once a reward is chosen; stays empty if nothing was picked, so
    /// Gacha and Reward show nothing.
    /// </summary>
    private string product = string.Empty;

	void Start()
	{
		IgaworksManager.AdbrixRetention ("Gacha");
		IgaworksManager.AdbrixFirst ("Gacha");

        click.SetActive(false);
        Invoke("SkipOn",2f);

		SoundManager.PlaySFX("Gacha_intro");

		// Drops the castle to z -0.2 over one second after a one second delay, then starts the
		// shake animation.
		DOTween.To(()=>castle.transform.position,pNewValue => castle.transform.position = pNewValue, new Vector3(0, 0, -0.2f), 1f).SetDelay(1f).SetEase(Ease.OutBounce)
			.OnComplete(CastleShakeStart).Play();

        // Draws 0 and 2 are forced to character 1 or 2, preferring whichever is not yet owned; the
        // int Random.Range excludes 3, so it yields 1 or 2.
        if( UserData.GachaCount == 0 || UserData.GachaCount == 2 )
        {
            //choose 1 or 2
            int rand = 0;
            if( !UserData.EnctoDecBool( UserData.charInfo[1].own ) && !UserData.EnctoDecBool( UserData.charInfo[2].own ) )
            {
                rand = Random.Range ( 1, 3 );
            }
            else if( !UserData.EnctoDecBool( UserData.charInfo[1].own ) && UserData.EnctoDecBool( UserData.charInfo[2].own ) )
            {
                rand = 1;
            }
            else if( UserData.EnctoDecBool( UserData.charInfo[1].own ) && !UserData.EnctoDecBool( UserData.charInfo[2].own ) )
            {
                rand = 2;
            }
            else
            {
                rand = Random.Range( 1, 3 );
            }
            Char( rand );
		}
		else
		{
			bool allOwn = true;
			for(int i=0; i<UserData.charInfo.Length; i++)
			{
				if(!UserData.EnctoDecBool(UserData.charInfo[i].own))
				{
					allOwn = false;
					break;
				}
			}

			// Stays false unless every character is owned; then every exp must be at least 7865858
			// for a stone to be forced.
			bool allMaxExp = false;
			if(allOwn)
			{
				allMaxExp = true;
				for(int i=0; i<UserData.charInfo.Length; i++)
				{
					if(UserData.EncToDecInt(UserData.charInfo[i].exp) < 7865858)
					{
						allMaxExp = false;
						break;
					}
				}
			}

			if(allMaxExp && allOwn)
			{
				PowerStone();
                // The count is bumped here because the return skips the increment below.
                UserData.GachaCount++;
                return;
			}
			else
			{
                Draw();
            }
        }
        UserData.GachaCount++;
    }

    /// <summary>
    /// Weighted pick over gachaPB. For example, weights {2,3,5} give sum 10, and a roll of 4 passes
    /// 2 and stops at a running total of 5, so the pick is index 1. Index 0 means a stone, and any
    /// other index is a character with the same charInfo index. A character whose exp has reached
    /// the threshold causes a fresh draw. With all weights zero, Next(0,0) returns 0, no slot
    /// matches, and product stays empty.
    /// </summary>
    private void Draw()
    {
        int sum = 0;
        int rand = 0;
        int PB = 0;
        for ( int i=0; i<UserData.gachaPB.Length; i++ )
        {
            sum += UserData.EncToDecInt( UserData.gachaPB[i] );
        }
        System.Random _rnd = new System.Random ();
        rand = _rnd.Next (0, sum);
        for( int i=0; i<UserData.gachaPB.Length; i++)
        {
            PB += UserData.EncToDecInt(UserData.gachaPB[i]);
            if( rand < PB )
            {
                if( i == 0)
                {
                    PowerStone();
                    break;
                }
                else
                {
                    if( UserData.EncToDecInt( UserData.charInfo[i].exp ) < 7865858 )
                    {
                        Char( i );
                        break;
                    }
                    else
                    {
                        Draw();
                        break;
                    }
                }
            }
        }
    }

    void Char(int index)
	{
        if ( UserData.EnctoDecBool( UserData.charInfo [index].own ) )
		{
            // An owned character gets experience from entry [2] of its level demand array instead,
            // and already is set to true.
            UserData.EncPlus( ref UserData.charInfo [index].exp, UserData.UserLevelExpDemandExp(index)[2] );
			already = Common.True;
		}
		else
		{
			UserData.charInfo[index].own = Common.True;
			// Only the new-ownership branch saves charInfo here.
			UserData.ClassDataSave<UserData.CharacterInfo[]>(UserData.charInfo, "charInfo");
            already = Common.False;
        }

        AchievementManager.SubmitCharacter();

		select = Lock.Encrypt( string.Empty + index );
		product = "char";
    }

    void PowerStone()
    {
        product = "stone";
        GachaStonePopup.Upgrade = GachaStonePopup.Path.Gacha;
        // The list is cleared first so it holds exactly one stat: MINATK for a roll of 0, HP for
        // 1.
        GachaStonePopup.type.Clear();

        System.Random _rnd = new System.Random ();
        int rand = _rnd.Next (0, 2);

        if (rand == 0)
        {
            GachaStonePopup.type.Add (GachaStonePopup.Type.MINATK);
        }
        else if (rand == 1)
        {
            GachaStonePopup.type.Add (GachaStonePopup.Type.HP);
        }
    }
	
	void CastleShakeStart()
	{
		this.animation.Play ("CastleShake");
	}

	void AnimationStart()
	{
		SoundManager.PlaySFX("Gacha", false, 0.7f);

		// Both doors shrink to 0.3 width over 0.6s after 0.3s, the light turns on at 0.8s, and the
		// reveal starts at 1s.
		DOTween.To(()=>Vector3.one,pNewValue => leftdoor.transform.localScale = pNewValue, new Vector3(0.3f, 1, 1), 0.6f).SetDelay(0.3f).SetEase(Ease.InExpo).Play();
		DOTween.To(()=>Vector3.one,pNewValue => rightdoor.transform.localScale = pNewValue, new Vector3(0.3f, 1, 1), 0.6f).SetDelay(0.3f).SetEase(Ease.InExpo).Play();
		Invoke ("Light", 0.8f);
		DOTween.To(()=>Color.white,pNewValue => backlight.GetComponent<tk2dSprite>().color = pNewValue, new Color(1,1,1,0), 0.5f).SetDelay(0.5f).SetEase(Ease.Linear).Play();

		Invoke ("Gacha", 1f);
	}

	void Light()
	{
		light.SetActive (true);
	}

	void Gacha()
	{
		MainManager.ButtonSwitch = true;

		if (product == "char")
		{
			character = Instantiate (Resources.Load<GameObject> ("Characters/Character" + Lock.Decrypt (select))) as GameObject;			
			character.transform.parent = this.transform;
			character.transform.localPosition = new Vector3 (0, -149, -0.3f);
			character.layer = 10;

			Spine.Skeleton skeleton = character.GetComponent<SkeletonAnimation>().skeleton;

			// Each slot is copied to a local so every tween's closure fades its own slot's alpha
			// from 0 to 1.
			foreach (Spine.Slot slot in skeleton.Slots) 
			{
				Spine.Slot current = slot;
				DOTween.To(()=>0, x=> current.A = x, 1, 1f).SetEase(Ease.Linear).Play();
			}
		}
		else if( product == "stone" )
        {
            stone.gameObject.SetActive (true);
			DOTween.To(()=>new Color(1,1,1,0), pNewValue => stone.color = pNewValue, Color.white, 1).SetEase(Ease.Linear).Play();
        }

        Instantiate (Resources.Load<GameObject>("Effects/_eff/Fanfare"));
        Invoke ("Reward", 3f);
	}

	void Reward()
	{
		click.SetActive (false);
		SoundManager.PlaySFX("GetGacha", false, 0f);

		if(product == "char")
			Common.PopupCreate("Popup_SoloCharacter");
        else if (product == "stone")
            Common.PopupCreate("Popup_GachaStone");
        // The popup is created before this reveal object destroys itself.
        Destroy (this.gameObject);
	}

    void SkipOn()
    {
        click.SetActive(true);
    }

    public void Skip()
    {
        SoundManager.StopSFX();
		MainManager.ButtonSwitch = true;

        // Cancelling stops the scheduled Reward from running a second time after this direct call.
        CancelInvoke("Reward");
        Reward();
    }
}
