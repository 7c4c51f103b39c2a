/*
 * Runs a raid dragon piece pickup: it gets an upward physics kick when re-enabled, and
 * GetTweenPlay flies it to a fixed point, after which it adds its decrypted amount to
 * UserData.RaidDragonPiece, spins its effect forever and opens the treasure popup.
 */
using DG.Tweening;
using UnityEngine;
using Debug = UtilityCs.Debug;
using Random = UnityEngine.Random;

public class DragonPieceControl : MonoBehaviour
{
    private string amount = Lock.Encrypt("0");

    /// <summary>
    /// Setter encrypts the given text; getter returns the encrypted string, not the number.
    /// </summary>
    public string Amount
    {
        get { return amount; }
        set { amount = Lock.Encrypt(value); }
    }

    private Vector3 arrivedPos = new Vector3(0,0.5f, 0);
    public tk2dSprite effect;
    private bool onlyOne;

    /// <summary>
    /// The first enable only sets onlyOne; each later enable gets a random kick of -40 to 9
    /// sideways and 150 to 199 up.
    /// </summary>
    private void OnEnable()
    {
        if (onlyOne)
        {
            GetComponent<Rigidbody2D>().AddForce(new Vector2(Random.Range(-40, 10), Random.Range(150, 200)));
        }
        else
        {
            onlyOne = !onlyOne;
        }
    }

    public void GetTweenPlay()
    {
        // Kinematic, so gravity and the earlier kick stop moving it during the tween.
        GetComponent<Rigidbody2D>().isKinematic = true;
        DOTween.To(()=>this.transform.position,x=>this.transform.position = x, arrivedPos,1f)
            .SetEase(Ease.Linear)
            .OnComplete(TweenComplete)
            .Play();
    }
    
    public void Reward()
    {
        UserData.RaidDragonPiece += UserData.EncToDecInt(amount);
    }

    void TweenComplete()
    {
        SoundManager.PlaySFX("GameClear");

        Destroy(GameManager.instance.monster.raidlight);
        Destroy(GameManager.instance.monster.endingEffect);
        effect.gameObject.SetActive(true);
        DOTween.To(() => Quaternion.Euler(Vector3.zero), x => effect.transform.rotation = x,
            new Vector3(0,0,360), 3f)
            .SetOptions(false)
            .SetEase(Ease.Linear)
            .SetLoops(-1, LoopType.Restart)
            .Play();
        
        
        Reward();

            var treasurePopup = 
                Common.PopupCreate("Popup_Treasure");
        
            treasurePopup.GetComponent<TreasurePopup>().Init(gameObject, effect.gameObject, 0, 1000, "dragonpiece", UserData.EncToDecInt(amount));
    }
}
