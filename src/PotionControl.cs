/*
 * A pooled potion pickup that is tossed upward each time it is re-enabled and collects itself 1.5
 * to 2 s after first touching Col_Floor. AutoGet heals the character by a tenth of max HP, fades
 * and lifts the sprite, and counts the HP bar up. When the tween ends the sprite and physics are
 * restored and the potion goes back to the Effect pool. agoHp carries the pre-heal HP from Reward
 * to Increase, so Reward must run first.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PotionControl : MonoBehaviour
{
    private bool onlyOne = false;
    private int cureHP;
    private bool oneBounce = false;
    private int agoHp;

    /// <summary>
    /// The first enable only sets onlyOne; later ones rearm the bounce and push with x in -40..9
    /// and y in 150..199.
    /// </summary>
    void OnEnable()
    {
        if (onlyOne)
        {
            oneBounce = false;
            rigidbody2D.AddForce(new Vector2(Random.Range(-40, 10), Random.Range(150, 200)));
        }
        else
            onlyOne = !onlyOne;
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.name == "Col_Floor" && oneBounce == false)
        {
            oneBounce = true;
            Invoke("AutoGet", Random.Range(1.5f, 2f));
        }
    }

    void AutoGet()
    {
        Reward();
        GetTweenPlay();
        StartCoroutine(Increase());
    }

    public void GetTweenPlay()
    {
        rigidbody2D.isKinematic = true;
        DOTween.To(() => Color.white, pNewValue => GetComponent<tk2dSprite>().color = pNewValue, new Color(1, 1, 1, 0), 1f).Play();
        Vector3 arrivedPos = transform.position + Vector3.up * 0.2f;
        DOTween.To(() => transform.position, pNewValue => transform.position = pNewValue, arrivedPos, 1f).OnComplete(TweenComplete).Play();
    }

    /// <summary>
    /// Heal is floored: max 500 gives 50; at 480 current HP it shrinks to 20 and HP is set to
    /// exactly 500.
    /// </summary>
    public void Reward()
    {
        int maxHp = UserData.GetHp();
        cureHP = Mathf.FloorToInt(maxHp * 0.1f);
        agoHp = GameManager.instance.character.currentHp.EncToDecInt();
        if (GameManager.instance.character.currentHp.EncToDecInt() + cureHP > maxHp)
        {
            cureHP = maxHp - GameManager.instance.character.currentHp.EncToDecInt();
            GameManager.instance.character.currentHp = maxHp.ToString().Encrypt();
        }
        else 
        {
            UserData.EncPlus(ref GameManager.instance.character.currentHp, cureHP);
        }
    }

    void TweenComplete()
    {
        GetComponent<tk2dSprite>().color = new Color(1, 1, 1, 1); // 정상값 유지
        rigidbody2D.isKinematic = false;
        SoundManager.StopSFXObject(GameManager.LoopSound);
        PathologicalGames.PoolManager.Pools["Effect"].Despawn(transform);
    }

    /// <summary>
    /// Display only, since Reward has already set HP: it steps by 10 while more than 10 remain,
    /// then by 1 per frame, so 23 takes five frames (13, 3, 2, 1, 0).
    /// </summary>
    IEnumerator Increase()
    {
        int remaining = cureHP;
        int MaxHp = UserData.GetHp();
        

        SoundManager.PlaySFXLoop(GameManager.LoopSound, "GoldIncrease");
        UILabel label = GameManager.instance.character.t_hp;

        while (true)
        {
            if (remaining <= 0)
            {
                SoundManager.StopSFXObject(GameManager.LoopSound);
                break;
            }
            else
            {
                if (remaining > 10)
                {
                    remaining -= 10;
                    agoHp += 10;
                }
                else
                {
                    remaining--;
                    agoHp++;
                }
                GameManager.instance.character.pb_hp.value = (float)agoHp / (float)MaxHp;
                label.text = agoHp + " / " + MaxHp;
            }
            yield return null;
        }

        SoundManager.StopSFXObject(GameManager.LoopSound);
    }
}
