/*
 * A pooled treasure drop that behaves like the power stone. Music stops and the clear sound plays
 * as soon as the glide to (0, 0.5, 0) starts. On arrival the effect spins endlessly, Reward raises
 * one equipped stat, the character is reinitialized and saved, and Popup_Treasure opens with the
 * item id.
 */
using UnityEngine;
using DG.Tweening;

public class TreasureControl : MonoBehaviour
{
    private bool onlyOne = false;

    public tk2dSprite effect;
    private Vector3 arrivedPos = new Vector3(0, 0.5f, 0);
    private string item;
    public string Item
    {
        set { item = value.Encrypt(); }
    }

    private string stat = "0".Encrypt();
    private string currentChapter;
    public int CurrentChapter
    {
        get { return currentChapter.EncToDecInt(); }
        set { currentChapter = value.ToString().Encrypt(); }
    }
    public string Stat
    {
        get { return stat; }
        set { stat = value.Encrypt(); }
    }

    private string amount = "0".Encrypt();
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

        SoundManager.StopMusic();
        SoundManager.PlaySFX("GameClear");
    }

    /// <summary>
    /// The decrypted Stat picks MinAtk, Hp, Cri, Cp or Evs; any other name adds nothing, but the
    /// character is still reinitialized and the item saved.
    /// </summary>
    public void Reward()
    {
        string stat = Stat.Decrypt();
        int amount = this.amount.EncToDecInt();

        if (stat == "MinAtk")
        {
            UserData.EncPlus(ref UserData.equipItem.minAtk, amount);
        }
        else if (stat == "Hp")
        {
            UserData.EncPlus(ref UserData.equipItem.hp, amount);
        }
        else if (stat == "Cri")
        {
            UserData.EncPlus(ref UserData.equipItem.cri, amount);
        }
        else if (stat == "Cp")
        {
            UserData.EncPlus(ref UserData.equipItem.cp, amount);
        }
        else if (stat == "Evs")
        {
            UserData.EncPlus(ref UserData.equipItem.evs, amount);
        }

        GameManager.instance.character.Init();
        UserData.ClassDataSave<UserData.Stat>(UserData.equipItem, "equipItem");
    }

    void TweenComplete()
    {
        effect.gameObject.SetActive(true);
        // SetLoops(-1) keeps the spin running until the tween is killed by its id.
        DOTween.To(() => Quaternion.Euler(Vector3.zero), x => effect.transform.rotation = x, new Vector3(0, 0, 360), 3f).SetOptions(false).SetEase(Ease.Linear).SetLoops(-1).SetId(effect.gameObject).Play();

        Reward();

        GameObject go = Common.PopupCreate("Popup_Treasure");
        // Item is decoded as an integer here, so it must be set to numeric text before arrival.
        go.GetComponent<TreasurePopup>().Init(gameObject, effect.gameObject, this.item.EncToDecInt(), CurrentChapter, "equipitem");
    }
}
