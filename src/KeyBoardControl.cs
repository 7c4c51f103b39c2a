/*
 * Drives one pooled piece on a horizontal track between KeyBoardManager.leftPos and rightPos. Init
 * must run on every reuse: it resets movement state and sets up the piece from its Type. Types
 * whose names lack "Nagative" stand still at a random x, while the others start at the right end
 * and slide left at a monster-based speed. Update moves the slider pieces and calls
 * GameManager.Action once a piece passes the left end. The knockback and pull tweens pause that
 * movement while they run. Disapeear plays an exit tween, decrements the matching KeyBoardManager
 * counter in Despawned, and returns the object to the "Effect" pool.
 */
using UnityEngine;
using System;
using DG.Tweening;
using PathologicalGames;

public class KeyBoardControl : MonoBehaviour {

    // One generator for the game's System.Random rolls: generators made in the same clock tick
    // would share a seed and so give the same rolls.
    public static readonly System.Random dice = new System.Random();

    /// <summary>
    /// Leftward speed in world units per second. Zero makes Update do nothing, which is how the
    /// standing pieces stay put.
    /// </summary>
    private float speed;
    /// <summary>
    /// How much accelspeed grows per second while accel is set.
    /// </summary>
    private float accelweight = 0.5f;
    /// <summary>
    /// Multiplier on speed. It starts at 1 and goes back to 1 on reappearing and during any tween
    /// push.
    /// </summary>
    private float accelspeed = 1f;

    public KeyBoardManager.Type type = KeyBoardManager.Type.Normal;

    /// <summary>
    /// Child range objects, active only for the boom and hole types.
    /// </summary>
    public GameObject boomrange;
    public GameObject holerange;

    private bool accel;
    /// <summary>
    /// Set while the piece is hidden past the right edge, so that Appear replays once it comes back
    /// inside.
    /// </summary>
    private bool tweenplay;
    /// <summary>
    /// True while a push, pull or exit tween owns the position, and Update then leaves the piece
    /// alone.
    /// </summary>
    private bool knockBack;

    /// <summary>
    /// Init sets this to 1, 3 for NagativeShield, 2 for NagativeFastShield and 1000000 for any type
    /// named with "Boss".
    /// </summary>
    public int hp = 1;

    public float Speed
    {
        get
        {
            return speed;
        }
        set
        {
            speed = value;
        }
    }

    /// <summary>
    /// Clears only speed and hp. Everything else waits for Init.
    /// </summary>
    public void Reset()
    {
        speed = 0;
        hp = 1;
    }

	/// <summary>
	/// sameCount sets the depth offset, so a count of 3 places the piece at z -0.003 in front of
	/// earlier ones.
	/// </summary>
	public void Init(KeyBoardManager.Type type, int sameCount = 0)
    {
        this.knockBack = false;
        hp = 1;

        this.type = type;

        accel = false;
        accelweight = 0.5f;
        tweenplay = false;

        accelspeed = 1f;
        Vector3 leftPos = KeyBoardManager.leftPos;
        Vector3 rightPos = KeyBoardManager.rightPos;
        boomrange.SetActive(false);
        holerange.SetActive(false);

        // Normal gets order 1 and NagativeBossSlow gets 20, all below the 49 that Disapeear uses
        // as its leaving marker.
        this.GetComponent<tk2dSprite>().SortingOrder = (int)type + 1;

        transform.name = type.ToString();

        if (!type.ToString().Contains("Nagative"))
        {
            speed = 0;
            tag = "KeyBoard";

            if (type == KeyBoardManager.Type.Normal)
            {
                GetComponent<tk2dSprite>().SetSprite("KeyBoard_Normal_" + UnityEngine.Random.Range(0, 3));
            }
            else if (type == KeyBoardManager.Type.Good)
            {
                // 크리티컬의 판단
                int extraction_val = dice.Next(0, 1000);
                // dice.Next gives 0 to 999, so the scaled roll runs from 0.0 to 99.9. With GetCri
                // at 25, rolls below 25.0 win, which is 250 of 1000 or 25%. When SelectRaid is 1
                // the threshold is halved first.
                float cri_extraction_val = extraction_val;

                cri_extraction_val *= 0.1f;

                if (cri_extraction_val < UserData.GetCri() / (RaidMapControl.SelectRaid == 1 ? 2 : 1))
                {
                    GetComponent<tk2dSprite>().SetSprite("KeyBoard_Good_" + 0);
                }
                else
                {
                    GetComponent<tk2dSprite>().SetSprite("KeyBoard_Good_" + 1);
                }
            }
            else

			if (type == KeyBoardManager.Type.FireBreath) {
				GetComponent<tk2dSprite>().SetSprite("KeyBoard_" + type);
			}
			else
				if (type == KeyBoardManager.Type.FireBreathX) {
					GetComponent<tk2dSprite>().SetSprite("KeyBoard_" + type);
				}

			// The integer range gives x from -0.43 up to 0.4699, which holds for every standing
			// type, including both FireBreath types.
			transform.position = new Vector3( UnityEngine.Random.Range(-4300, 4700) * 0.0001f, leftPos.y, sameCount * -0.001f);
        }
        else
        {
            tag = "NagativeKeyBoard";

            transform.position = new Vector3(rightPos.x, rightPos.y, sameCount * -0.001f);
            // Each type below scales this base speed. For example, a base of 0.4 gives
            // NagativeShield 0.2 and NagativeFire 0.32.
            speed = UserData.EncToDecFloat(MonsterData.Speed);

            // Filled in by the type branches and copied into the fields after them.
            bool accel = false;
            float accelweight = 0.5f;

            // 기본 스프라이트 설정
            GetComponent<tk2dSprite>().SetSprite("KeyBoard_" + type);

            // 나쁜것들의 스프라이트 변경
            if (type == KeyBoardManager.Type.NagativeBad)
            {
                // Integer Range(0, 2) picks sprite variant 0 or 1 here and in the other
                // two-variant types.
                GetComponent<tk2dSprite>().SetSprite("KeyBoard_Bad_" + UnityEngine.Random.Range(0, 2));
            }
            // 빠른 장애물
            else if (type == KeyBoardManager.Type.NagativeFast)
            {
                GetComponent<tk2dSprite>().SetSprite("KeyBoard_" + type + "_" + UnityEngine.Random.Range(0, 2));
                accel = true;
            }
            // 붐 장애물
            else if (type == KeyBoardManager.Type.NagativeBoom)
            {
                GetComponent<tk2dSprite>().SetSprite("KeyBoard_" + type + "_" + UnityEngine.Random.Range(0, 2));
                boomrange.SetActive(true);

                // Emptied so that a reused piece starts with no entries from its last use.
                boomrange.GetComponent<BoomRangeControl>().KeyBoard.Clear();
            }
            // 쉴드 장애물
            else if (type == KeyBoardManager.Type.NagativeShield)
            {
                speed *= 0.5f;
                hp = 3;
            }
            // 패스트쉴드 장애물
            else if (type == KeyBoardManager.Type.NagativeFastShield)
            {
                speed *= 0.7f;
                hp = 2;
                accel = true;
            }
            // 버려진 키보드
            else if (type == KeyBoardManager.Type.NagativeScrap)
            {
                speed *= 0.6f;
            }
            else if (type == KeyBoardManager.Type.NagativeHole)
            {
                holerange.SetActive(true);
                holerange.GetComponent<HoleRangeControl>().KeyBoard.Clear();
            }
            else if (type == KeyBoardManager.Type.NagativeBossHardShield)
            {
                speed *= 0.5f;
            }
            else if (type == KeyBoardManager.Type.NagativeBossVeryHardShield)
            {
                speed *= 0.2f;
            }
            else if (type == KeyBoardManager.Type.NagativeBossBarTeleport)
            {
                speed *= 0.5f;
            }
            else if (type == KeyBoardManager.Type.NagativeBossTwoFace)
            {
                // Disapeear destroys this component, so a pooled piece does not collect copies
                // across reuses.
                gameObject.AddComponent<TwoFaceKeyBoardControl>();
                speed *= 0.5f;
            }
            else if (type == KeyBoardManager.Type.NagativeBossArrange)
            {
                // Name and sprite both carry the suffix, giving "NagativeBossArrange1".
                transform.name = type.ToString() + 1;
                GetComponent<tk2dSprite>().SetSprite("KeyBoard_" + type.ToString() + 1);
                speed *= 0.5f;
            }
			else if (type == KeyBoardManager.Type.NagativeBossVeryBoom)
			{
				boomrange.SetActive(true);

				boomrange.GetComponent<BoomRangeControl>().KeyBoard.Clear();
                speed *= 0.5f;
			}
			else if (type == KeyBoardManager.Type.NagativeBossSilent)
			{
                speed *= 0.5f;

                if (RaidMapControl.SelectRaid == 1)
                {
                    transform.localScale *= 0.8f;
                }
			}
			else if (type == KeyBoardManager.Type.NagativeBossSlow)
			{
				speed *= 0.5f;
			}
			// 불의 장애물
			else if (type == KeyBoardManager.Type.NagativeFire)
			{
				speed *= 0.8f;
				GetComponent<tk2dSprite>().SetSprite("KeyBoard_" + type + "_" + UnityEngine.Random.Range(0, 2));
			}

            // Overrides the hp from the branches above for every boss type.
            if (type.ToString().Contains("Boss"))
            {
                hp = 1000000;
            }
			
            this.accel = accel;
			this.accelweight = accelweight;
        }

        // 키보드 나타나는 이팩트
        Appear();
    }

	void Update()
    {
        if (speed == 0)
        {
            return;
        }

        // Past the right edge by 0.05 the piece leaves the list, hides and stops colliding. The
        // else branch shows it again with a fresh accelspeed once it is back inside.
        if (transform.position.x > KeyBoardManager.rightPos.x + 0.05f)
        {
            KeyBoardManager.keyBoards.Remove(gameObject);

            renderer.enabled = false;
            collider2D.enabled = false;

            tweenplay = true;
        }
        else
            if (tweenplay)
            {
                tweenplay = false;
                accelspeed = 1f;
                Appear();
            }

        if (!knockBack && !KeyBoardManager.stop)
        {
            if (accel)
            {
                // With accelweight 0.5, accelspeed reaches 2 after two seconds, which doubles the
                // slide rate.
                accelspeed += Time.deltaTime * accelweight;
            }

            // 왼쪽보다 작으면 디스어피어
            if (transform.position.x < KeyBoardManager.leftPos.x)
            {
                // Reports the piece that reached the left end, then removes it without the smoke
                // effect.
                GameManager.Action(type);

                // 키보드 사라지는 함수
                Disapeear(false);
            }
            else
            {
                // At speed 0.3, accelspeed 1 and 60 frames per second, this moves the piece 0.005
                // units per frame.
                transform.Translate(-Time.deltaTime * speed * accelspeed, 0f, 0f);
            }
        }
        else
            if (knockBack)
            {
                // A pushed piece loses its built-up acceleration.
                accelspeed = 1f;
            }
    }

    /// <summary>
    /// 키보가드 넉백
    /// </summary>
    public void KnockBack(float power = 0.15f)
    {
        // Pushes power units right over 0.3 s. If the push ends past the right edge while
        // powerSkill decodes true, the piece is removed.
        knockBack = true;

        DOTween.To(
            () => transform.position,
            value =>
            {
                transform.position = value;
            },
            new Vector3(transform.position.x + power, transform.position.y, 0f),
            0.3f
        ).SetEase(Ease.OutQuart).OnComplete(
           () => {
               knockBack = false;

               if (transform.position.x > KeyBoardManager.rightPos.x + 0.05f &&
                   UserData.EnctoDecBool(GameManager.powerSkill))
               {
                   // 키보드 사라지는 함수
                   Disapeear(false);
               }
           }
        ).Play();
    }

	/// <summary>
	/// 키보가드 넉백
	/// </summary>
	public void SkillKnockBack()
	{
		knockBack = true;

		// The distance grows with combo, so a combo of 5 pushes 0.15 + 0.15 = 0.30 units.
		float blowDist = 0.15f + UserData.EncToDecFloat(GameManager.combo) * 0.03f;

		DOTween.To(
			() => transform.position,
			value =>
			{
				transform.position = value;
			},
			new Vector3(transform.position.x + blowDist, transform.position.y, 0f),
			0.5f
		).SetEase(Ease.OutQuart).OnComplete(
			() => {
				knockBack = false;
			}
		).Play();
	}

	/// <summary>
	/// 키보드를 블랙홀 위치로 끌어당김
	/// </summary>
	public void BlackHole(Vector3 target)
	{
		// Slides only along x to the target's x and keeps the current y.
		knockBack = true;
		
		DOTween.To(
			() => transform.position,
			value =>
			{
				transform.position = value;
			},
			new Vector3(target.x, transform.position.y, 0f),
			0.3f
		).SetEase(Ease.OutQuart).OnComplete(
			() => {
				knockBack = false;
			}
		).Play();
	}

    /// <summary>
    /// 키보드 나타나는 이팩트
    /// </summary>
    private void Appear()
    {
        renderer.enabled = true;
        // The collider stays off until the grow tween ends, so a piece cannot be hit while still
        // growing in.
        this.collider2D.enabled = false;

        // 커지는 연출
        DOTween.To(() => new Vector3(1f, 0f, 1f),
            value =>
            {
                transform.localScale = value;
            },
            Vector3.one * (type.ToString().Contains("Nagative") ? UnityEngine.Random.Range(0.95f, 1.12f) : 1f) * (type == KeyBoardManager.Type.NagativeBossSilent && RaidMapControl.SelectRaid == 1 ? 0.8f : 1f),
            0.2f)
            .SetEase(Ease.OutQuart).OnComplete(() =>
            {
                this.collider2D.enabled = true;
            }).Play();
    }

    /// <summary>
    /// 키보드 사라지는 이팩트
    /// </summary>
    public void Disapeear(bool touch = true)
    {
        // A piece already leaving (sorting order 49) is not sent off twice.
        if (GetComponent<tk2dSprite>().SortingOrder == 49) return;
        // A touched piece snaps to the bar, where the smoke effect plays.
        if (touch)
        {
            // 사라지는 이펙트
            PoolManager.Pools["Effect"].Spawn("SmokeEffect", GameManager.instance.bar.transform.position, transform.rotation, 0.5f);

            transform.position = GameManager.instance.bar.transform.position;
        }

        boomrange.SetActive(false);
        holerange.SetActive(false);

        if (GetComponent<TwoFaceKeyBoardControl>())
        {
            Destroy(GetComponent<TwoFaceKeyBoardControl>());
        }

        // Sets the leaving marker that the guard above checks. Despawned resets it to 0 so the
        // pooled piece can leave again next time.
        GetComponent<tk2dSprite>().SortingOrder = 49;

        // Stops Update from moving or removing the piece during the exit tween.
        knockBack = true;
        // 커지는 연출
        DOTween.To(() => new Vector3(0.2f, 1f, 1f),
            value =>
            {
                transform.localScale = value;
            },
            new Vector3(0, 3f, 1f),
            0.5f)
            .SetEase(Ease.OutQuart).OnComplete(() =>
            {
                // 변수 초기화
                Despawned();

                // 오브젝트 리턴함
                PoolManager.Pools["Effect"].Despawn(transform);
            }).Play();
    }

    /// <summary>
    /// Each branch decrements the counter for this type and stores 0 if the result went negative,
    /// so a count of 0 stays 0. FireBreath and FireBreathX have no branch and change no counter.
    /// </summary>
    private void Despawned()
    {
        if (type == KeyBoardManager.Type.Normal)
        {
            KeyBoardManager.totalPositiveCount = (KeyBoardManager.totalPositiveCount -= 1) < 0 ? 0 : KeyBoardManager.totalPositiveCount;
        }
        else if (type == KeyBoardManager.Type.Good)
        {
            KeyBoardManager.totalPositiveCount = (KeyBoardManager.totalPositiveCount -= 1) < 0 ? 0 : KeyBoardManager.totalPositiveCount;
        }
        else if (type == KeyBoardManager.Type.NagativeBad)
        {
            KeyBoardManager.totalBadCount = (KeyBoardManager.totalBadCount -= 1) < 0 ? 0 : KeyBoardManager.totalBadCount;
        }
        else if (type == KeyBoardManager.Type.NagativeFast)
        {
            KeyBoardManager.totalFastCount = (KeyBoardManager.totalFastCount -= 1) < 0 ? 0 : KeyBoardManager.totalFastCount;
        }
        else if (type == KeyBoardManager.Type.NagativeBoom)
        {
            KeyBoardManager.totalBoomCount = (KeyBoardManager.totalBoomCount -= 1) < 0 ? 0 : KeyBoardManager.totalBoomCount;
        }
        else if (type == KeyBoardManager.Type.NagativeShield)
        {
            KeyBoardManager.totalShieldCount = (KeyBoardManager.totalShieldCount -= 1) < 0 ? 0 : KeyBoardManager.totalShieldCount;
        }
        else if (type == KeyBoardManager.Type.NagativeScrap)
        {
            KeyBoardManager.totalScrapCount = (KeyBoardManager.totalScrapCount -= 1) < 0 ? 0 : KeyBoardManager.totalScrapCount;
        }
        else if (type == KeyBoardManager.Type.NagativeHole)
        {
            KeyBoardManager.totalHoleCount = (KeyBoardManager.totalHoleCount -= 1) < 0 ? 0 : KeyBoardManager.totalHoleCount;
        }
        else if (type == KeyBoardManager.Type.NagativeFastShield)
        {
            KeyBoardManager.totalFastShieldCount = (KeyBoardManager.totalFastShieldCount -= 1) < 0 ? 0 : KeyBoardManager.totalFastShieldCount;
        }
        else if (type == KeyBoardManager.Type.NagativeFire)
        {
            KeyBoardManager.totalFireCount = (KeyBoardManager.totalFireCount -= 1) < 0 ? 0 : KeyBoardManager.totalFireCount;
        }
        else if (type == KeyBoardManager.Type.NagativeBossHardShield)
        {
            KeyBoardManager.totalHardShieldCount = (KeyBoardManager.totalHardShieldCount -= 1) < 0 ? 0 : KeyBoardManager.totalHardShieldCount;
        }
        else if (type == KeyBoardManager.Type.NagativeBossVeryHardShield)
        {
            KeyBoardManager.totalVeryHardShieldCount = (KeyBoardManager.totalVeryHardShieldCount -= 1) < 0 ? 0 : KeyBoardManager.totalVeryHardShieldCount;
        }
        else if (type == KeyBoardManager.Type.NagativeBossBarTeleport)
        {
            KeyBoardManager.totalBarTeleportCount = (KeyBoardManager.totalBarTeleportCount -= 1) < 0 ? 0 : KeyBoardManager.totalBarTeleportCount;
        }
        else if (type == KeyBoardManager.Type.NagativeBossTwoFace)
        {
            KeyBoardManager.totalTwoFaceCount = (KeyBoardManager.totalTwoFaceCount -= 1) < 0 ? 0 : KeyBoardManager.totalTwoFaceCount;
        }
        else if (type == KeyBoardManager.Type.NagativeBossArrange)
        {
            KeyBoardManager.totalArrangeCount = (KeyBoardManager.totalArrangeCount -= 1) < 0 ? 0 : KeyBoardManager.totalArrangeCount;
        }
        else if (type == KeyBoardManager.Type.NagativeBossVeryBoom)
        {
            KeyBoardManager.totalVeryBoomCount = (KeyBoardManager.totalVeryBoomCount -= 1) < 0 ? 0 : KeyBoardManager.totalVeryBoomCount;
        }
        else if (type == KeyBoardManager.Type.NagativeBossSlow)
        {
            KeyBoardManager.totalSlowCount = (KeyBoardManager.totalSlowCount -= 1) < 0 ? 0 : KeyBoardManager.totalSlowCount;
        }
        else if (type == KeyBoardManager.Type.NagativeBossSilent)
        {
            KeyBoardManager.totalSilentCount = (KeyBoardManager.totalSilentCount -= 1) < 0 ? 0 : KeyBoardManager.totalSilentCount;
        }
        KeyBoardManager.keyBoards.Remove(gameObject);

        GetComponent<tk2dSprite>().SortingOrder = 0;
    }

    /// <summary>
    /// Maps NextDouble onto min up to max. For example, a draw of 0.5 with min 1 and max 3 gives 2.
    /// </summary>
    private float RandomDouble(System.Random rd, float min, float max)
    {
        return (float)((max - min) * rd.NextDouble() + min);
    }

    /// <summary>
    /// Same mapping as RandomDouble, but it always uses the shared dice.
    /// </summary>
    public static float GetRandomNumber(float minimum, float maximum)
    {
        return (float)dice.NextDouble() * (maximum - minimum) + minimum;
    }
}
