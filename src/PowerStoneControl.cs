/*
 * A pooled power stone drop that is tossed upward when re-enabled. GetTweenPlay freezes its
 * physics and glides it to (0, 0.5, 0) in 1 s. On arrival TweenComplete plays a sound, shows and
 * spins the effect, adds Amount to the equipped minimum attack, reinitializes the character,
 * saves, and opens Popup_Treasure. Chapter and amount are kept encrypted behind their properties.
 */
using UnityEngine;
using DG.Tweening;

public class PowerStoneControl : MonoBehaviour
{
    private bool onlyOne = false;

    public tk2dSprite effect;
    private Vector3 arrivedPos = new Vector3(0, 0.5f, 0);
    private string currentChapter;
    public int CurrentChapter
    {
        get { return currentChapter.EncToDecInt(); }
        set { currentChapter = value.ToString().Encrypt(); }
    }

    private string amount = "0".Encrypt();
    /// <summary>
    /// The getter returns the still-encrypted string, while the setter takes plain text and
    /// encrypts it.
    /// </summary>
    public string Amount
    {
        get { return amount; }
        set { amount = value.Encrypt(); }
    }

    void OnEnable()
    {
        if (onlyOne)
        {
            rigidbody2D.AddForce(new Vector2(Random.Range(-40, 10), Random.Range(150, 200)));
        }
        else
            onlyOne = !onlyOne;
    }
    public void GetTweenPlay()
    {
        rigidbody2D.isKinematic = true;
        DOTween.To(() => transform.position, x => transform.position = x, arrivedPos, 1f).SetEase(Ease.Linear).OnComplete(() => { TweenComplete(); }).Play();
    }

    public void Reward()
    {
        int amount = this.amount.EncToDecInt();

        UserData.EncPlus(ref UserData.equipItem.minAtk, amount);
        GameManager.instance.character.Init();
        UserData.ClassDataSave<UserData.Stat>(UserData.equipItem, "equipItem");
    }

    void TweenComplete()
    {
        SoundManager.PlaySFX("GameClear");
        effect.gameObject.SetActive(true);
        // A single 360-degree spin over 3 s, tagged with the effect object as its id.
        DOTween.To(() => Quaternion.Euler(Vector3.zero), x => effect.transform.rotation = x, new Vector3(0, 0, 360), 3f).SetOptions(false).SetEase(Ease.Linear).SetId(effect.gameObject).Play();
        

        Reward();

        GameObject go = Common.PopupCreate("Popup_Treasure");
        go.GetComponent<TreasurePopup>().Init(gameObject, effect.gameObject, 0, CurrentChapter, "powerstone", amount.EncToDecInt());
    }
}
