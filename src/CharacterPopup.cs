/*
 * Runs a character-selection popup. A wrapped scroll grid centres on one character, and its index
 * is stored encoded in select. CharacterInfoSetting then redraws the name, stats and action button
 * from UserData for that index. The ButtonType chosen there decides what Character does: buy,
 * select, show a notice, or spend gold on a limit-overcome roll. UITransform switches between the
 * basic view and the overcome view by flipping overComeMode and widget visibility, then redraws.
 * Close either returns from the overcome view to the basic one, or restores the main screen and
 * destroys the popup.
 */
using DG.Tweening;
using DG.Tweening.Plugins.Options;
using UnityEngine;

public class CharacterPopup : MonoBehaviour
{
    /// <summary>
    /// Index of the character currently shown, kept Lock-encoded. Every reader decodes it through
    /// Lock.Decrypt or UserData.EncToDecInt, so every write must go through Lock.Encrypt.
    /// </summary>
    public string select = Lock.Encrypt("0");

    /// <summary>
    /// Set to this popup's GameObject in Start, so static callers can reach the open popup.
    /// </summary>
    public static GameObject popup;
    public UIScrollView scrollview;
    public GameObject grid;
    public SelectCharacterScrolling selectCharacterScrolling;

    public UILabel t_name;
    public UILabel t_level;

    public UILabel t_dmg;
    public UILabel t_hp;
    public UILabel t_evs;
    public UILabel t_cri;
    public UILabel t_cp;

    public UILabel t_combo;

    public UILabel t_dmggovercom;
    public UILabel t_hpgovercom;
    public UILabel t_crigovercom;
    public UILabel t_cpgovercom;
    public UILabel t_evsgovercom;

    public UILabel t_overcome;

    public GameObject t_info;
    public GameObject sp_chapter;

    public GameObject bt_character;
    public GameObject bt_back;
    public GameObject bt_upgrade;

    public GameObject sp_check;

    public GameObject bt_info;
    public GameObject sp_info;
    public GameObject sp_lock;
    public GameObject limitOverCome;
    public GameObject info;
    public GameObject sp_combo;
    public GameObject t_gold;

    /// <summary>
    /// When set, owned characters whose bossEvent flag is on get the AbyssRest button, and Close
    /// opens the congratulation popup.
    /// </summary>
    public bool anotherCharEvent;

    /// <summary>
    /// Declaration order matters: ButtonRefresh indexes buttonColor by (int)type, so members and
    /// array entries must stay aligned one to one.
    /// </summary>
    public enum ButtonType
    {
        Select,        
        Selected,
        Buy,                
        NotBuy,
        AbyssRest,
        LimitOverCome,
        NotOverCome,
    }

    private ButtonType type = ButtonType.Selected;
    /// <summary>
    /// One sprite-name prefix per ButtonType, in declaration order; ButtonRefresh appends "off".
    /// There are seven entries for the seven members.
    /// </summary>
    private string[] buttonColor = { "BT_Green_", "BT_Blue_", "BT_Shop_", "BT_Shop2_", "BT_Shop2_", "BT_Shop_", "BT_Shop2_" };
    
    /// <summary>
    /// True while the overcome view is shown. Only UITransform writes it, and it makes
    /// CharacterInfoSetting pick LimitOverCome or NotOverCome instead of the normal button types.
    /// </summary>
    private bool overComeMode = false;

    void Awake()
    {
        int index = UserData.SelectCharacter;

        // Wrap indices are made relative to the saved selection, so offset 0 is the saved
        // character. Example: with 20 characters and saved index 5, minIndex is -5 and maxIndex is
        // 14, which covers all 20.
        grid.GetComponent<UIWrapContent>().minIndex = -index;
        grid.GetComponent<UIWrapContent>().maxIndex = UserData.charInfo.Length - 1 - index;
        // OnSelect runs whenever the grid snaps a child to the centre.
        grid.GetComponent<UICenterOnChild>().onCenter += OnSelect;

        // Seeds select with the saved character before Start first draws the panel.
        select = Lock.Encrypt(UserData.SelectCharacter + string.Empty);
    }

    // Use this for initialization
    void Start()
    {
        popup = gameObject;

        // Names children by position and turns on each child's Char object.
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            grid.transform.GetChild(i).name = i + string.Empty;
            grid.transform.GetChild(i).FindChild("Char").gameObject.SetActive(true);
        }

        type = ButtonType.Selected;

        CharacterInfoSetting();
        // Hides the main UI while the popup is open; Close and the Select branch of Character turn
        // it back on.
        MainManager.instance.ui_main.SetActive(false);

        // This calls CharacterInfoSetting a second time, now with the basic-view widget state
        // applied.
        UITransform(true);
    }

    // When characters change
    void OnSelect(GameObject item)
    {
        // Skips a null item or a re-centre on the same character, so redraws and the t_overcome
        // reset only happen on a real change.
        if (item && Lock.Decrypt(select) != item.GetComponent<CharacterItem>().index.ToString())
        {
            select = Lock.Encrypt(item.GetComponent<CharacterItem>().index.ToString());

            CharacterInfoSetting();

            t_overcome.text = string.Empty;
        }
    }

    // When panel disable
    public void OnPanel()
    {
        // Cancels a pending delayed hide before hiding sp_info right away.
        CancelInvoke("ShowComboPopup");

        sp_info.SetActive(false);
    }

    /// <summary>
    /// Handler for an external index-change event. Unlike OnSelect, it has no same-index check and
    /// always plays the move sound and redraws.
    /// </summary>
    public void OnSelectedIndexChanged(System.Object sender, int value)
    {
        SoundManager.PlaySFX("UIMove");

        select = Lock.Encrypt(value + string.Empty);

        CharacterInfoSetting();
    }

    // When close button clicked
    public void OnClose()
    {
        // ButtonSwitch is false from the start of an overcome purchase until its bounce tween
        // completes, so close and upgrade clicks are ignored meanwhile.
        if (MainManager.ButtonSwitch)
            Close();
    }

    // When Upgrade button clicked
    public void OnUpgrade()
    {
        if (MainManager.ButtonSwitch)
            UITransform(false);
    }

    // When information button clicked
    public void OnInfo()
    {
        // Shows the skill text for 1.5 seconds. CancelInvoke first restarts the timer: clicks at 0
        // s and 1 s hide the text at 2.5 s.
        int index = UserData.EncToDecInt(select);

        CancelInvoke("ShowComboPopup");
        Invoke("ShowComboPopup", 1.5f);

        sp_info.SetActive(true);

        // Index 15 uses localization keys with a "J" suffix here, in names and in combo names.
        if (index != 15)
            sp_info.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.Get("characterskillpopup" + index);
        else
            sp_info.transform.FindChild("Label").GetComponent<UILabel>().text = Localization.Get("characterskillpopup" + index + "J");
    }

    // When character button clicked
    public void Character()
    {
        if (MainManager.ButtonSwitch)
        {
            switch (type)
            {
                case ButtonType.Buy:
                    MainManager.loadingPopup = Common.PopupCreate("Popup_Loading");
                    // The product id is the index padded to two digits, e.g. 7 becomes "07". type
                    // is unchanged until CharacterInfoSetting runs again, so this refresh redraws
                    // the same buy label.
                    ShopManager.Instance.Purchase("Character", UserData.EncToDecInt(select).ToString("D2"));

                    ButtonRefresh();
                    break;

                case ButtonType.Select:
                    // Saves the selection, then rebuilds the main screen's background and
                    // character for it.
                    UserData.SelectCharacter = UserData.EncToDecInt(select);

                    Destroy(MainManager.instance.BgEffect);

                    // Chapters above 11 reuse chapter 11 assets: chapter 14 loads effect 11 and
                    // the five textures from BG/Chapter11.
                    int map = (UserData.UserChapter > 11 ? 11 : UserData.UserChapter);

                    MainManager.instance.BgEffect = Instantiate(Resources.Load<GameObject>("Effects/_eff/BG/" + map)) as GameObject;

                    for (int i = 0; i < 5; i++)
                        MainManager.instance.Bg[i].renderer.material.mainTexture = Resources.Load<Texture2D>("BG/Chapter" + map + "/Bg" + i);

                    MainManager.Refresh();
                    MainManager.instance.ui_main.SetActive(true);

                    // Swaps the Spine skeleton data, then Reset rebuilds the animation from the
                    // new asset.
                    MainManager.instance.mainCharacter.GetComponent<SkeletonAnimation>().skeletonDataAsset = Resources.Load<SkeletonDataAsset>("Characters/Char" + UserData.SelectCharacter);
                    MainManager.instance.mainCharacter.GetComponent<SkeletonAnimation>().Reset();

                    // Character 16 is placed further left and slightly forward in z; all others
                    // share one position.
                    if (UserData.SelectCharacter == 16)
                        MainManager.instance.mainCharacter.transform.position = new Vector3(-0.35f, -0.06f, -0.001f);
                    else
                        MainManager.instance.mainCharacter.transform.position = new Vector3(-0.25f, -0.06f, 0f);

                    // The Select type only arises outside overcome mode, where t_gold is hidden,
                    // so Close does the full teardown here.
                    Close();
                    break;

                case ButtonType.NotBuy:
                    CancelInvoke("ShowComboPopup");
                    Invoke("ShowComboPopup", 1.5f);

                    sp_info.SetActive(true);

                    // Character 16 has its own not-for-sale message; 15 uses the generic one.
                    if (UserData.EncToDecInt(select) == 16)
                        sp_info.transform.Find("Label").GetComponent<UILabel>().text = Localization.Get("notforsalepopup1");
                    else
                        sp_info.transform.Find("Label").GetComponent<UILabel>().text = Localization.Get("notforsalepopup");
                    break;

                case ButtonType.AbyssRest:
                    CancelInvoke("ShowComboPopup");
                    Invoke("ShowComboPopup", 1.5f);

                    sp_info.SetActive(true);

                    sp_info.transform.Find("Label").GetComponent<UILabel>().text = Localization.Get("abyssrestinfo");
                    break;

                case ButtonType.LimitOverCome:
                    int index = UserData.EncToDecInt(select);

                    // Affordability is checked against Price before anything is spent or rolled.
                    if (UserData.UserGold >= UserData.charInfo[index].overcome.Price())
                    {
                        // Adbrix log
                        int totalOverComeCount = UserData.charInfo[index].overcome.TotalOverComeCount();

                        // Analytics events are bucketed by the total overcome count before this
                        // roll, with thresholds at 10, 50, 100, 500 and 1000. For example, 37
                        // falls in the 10 to 49 bucket.
                        if (totalOverComeCount < 10)
                        {
                            IgaworksManager.AdbrixFirst("한계돌파 0 ~ 9");
                            IgaworksManager.AdbrixRetention("한계돌파 0 ~ 9");
                        }
                        else if (totalOverComeCount < 50)
                        {
                            IgaworksManager.AdbrixFirst("한계돌파 10 ~ 49");
                            IgaworksManager.AdbrixRetention("한계돌파 10 ~ 49");
                        }
                        else if (totalOverComeCount < 100)
                        {
                            IgaworksManager.AdbrixFirst("한계돌파 50 ~ 99");
                            IgaworksManager.AdbrixRetention("한계돌파 50 ~ 99");
                        }
                        else if (totalOverComeCount < 500)
                        {
                            IgaworksManager.AdbrixFirst("한계돌파 100 ~ 499");
                            IgaworksManager.AdbrixRetention("한계돌파 100 ~ 499");
                        }
                        else if (totalOverComeCount < 1000)
                        {
                            IgaworksManager.AdbrixFirst("한계돌파 500 ~ 999");
                            IgaworksManager.AdbrixRetention("한계돌파 500 ~ 999");
                        }
                        else
                        {
                            IgaworksManager.AdbrixFirst("한계돌파 1000 ~");
                            IgaworksManager.AdbrixRetention("한계돌파 1000 ~");
                        }

                        // Buttons stay blocked until the bounce tween's OnComplete restores them;
                        // the scroll view is locked over the same span.
                        MainManager.ButtonSwitch = false;
                        // Gold is deducted and shown before the roll happens.
                        UserData.UserGold -= UserData.charInfo[index].overcome.Price();
                        t_gold.GetComponent<UILabel>().text = UserData.UserGold.ToString("N0");

                        // Applies one roll and returns the name of the stat widget to animate. If
                        // none of the five names below match, plus and agoStat stay 0 and the
                        // message text is unchanged.
                        string objName = UserData.charInfo[index].overcome.OverCome();
                        int plus = 0;
                        int agoStat = 0;

                        // Zero scale keeps the message hidden until its TweenScale replays in the
                        // completion callback.
                        t_overcome.transform.localScale = Vector3.zero;

                        if (objName == "SP_Dmg")
                        {
                            // agoStat is Atk evaluated at the decoded atk count minus one; plus is
                            // Atk(0) minus that value. Both go to Common.Increase for the count-up
                            // on the stat label.
                            agoStat = UserData.charInfo[index].overcome.Atk(UserData.EncToDecInt(UserData.charInfo[index].overcome.atk) - 1);
                            plus = UserData.charInfo[index].overcome.Atk(0) - agoStat;
                            t_overcome.text = Localization.Get("atkovercome");
                            // The "##" placeholder takes the decoded count after this roll.
                            t_overcome.text = t_overcome.text.Replace("##", Lock.Decrypt(UserData.charInfo[index].overcome.atk));
                        }
                        else if (objName == "SP_Hp")
                        {
                            agoStat = UserData.charInfo[index].overcome.Hp(UserData.EncToDecInt(UserData.charInfo[index].overcome.hp) - 1);
                            plus = UserData.charInfo[index].overcome.Hp(0) - agoStat;
                            t_overcome.text = Localization.Get("hpovercome");
                            t_overcome.text = t_overcome.text.Replace("##", Lock.Decrypt(UserData.charInfo[index].overcome.hp));

                        }
                        else if (objName == "SP_Cri")
                        {
                            agoStat = UserData.charInfo[index].overcome.Cri(UserData.EncToDecInt(UserData.charInfo[index].overcome.cri) - 1);
                            plus = UserData.charInfo[index].overcome.Cri(0) - agoStat;
                            t_overcome.text = Localization.Get("criovercome");
                            t_overcome.text = t_overcome.text.Replace("##", Lock.Decrypt(UserData.charInfo[index].overcome.cri));

                        }
                        else if (objName == "SP_Cp")
                        {
                            agoStat = UserData.charInfo[index].overcome.Cp(UserData.EncToDecInt(UserData.charInfo[index].overcome.cp) - 1);
                            plus = UserData.charInfo[index].overcome.Cp(0) - agoStat;
                            t_overcome.text = Localization.Get("cpovercome");
                            t_overcome.text = t_overcome.text.Replace("##", Lock.Decrypt(UserData.charInfo[index].overcome.cp));

                        }
                        else if (objName == "SP_Evs")
                        {
                            agoStat = UserData.charInfo[index].overcome.Evs(UserData.EncToDecInt(UserData.charInfo[index].overcome.evs) - 1);
                            plus = UserData.charInfo[index].overcome.Evs(0) - agoStat;
                            t_overcome.text = Localization.Get("evsovercome");
                            t_overcome.text = t_overcome.text.Replace("##", Lock.Decrypt(UserData.charInfo[index].overcome.evs));

                        }

                        scrollview.enabled = false;

                        for (int i = 0; i < grid.transform.childCount; i++)
                        {
                            // Attaches the gacha effect only to the grid child showing the rolled
                            // character.
                            if (index == grid.transform.GetChild(i).GetComponent<CharacterItem>().index)
                            {
                                Common.Create("Effects/GachaEffect", new Vector3(0, -0.51f, 0f)).transform.parent = grid.transform.GetChild(i);

                                SoundManager.PlaySFX("OverComeLight");
                            }
                        }

                        SoundManager.PlaySFX("OverComeBust", false, 0.2f);

                        // Scales the stat widget from 5 down to 1 over one second with a bounce.
                        // The widget is looked up by name with GameObject.Find on every update, so
                        // it must be active and uniquely named.
                        DOTween.To(() => (Vector3.one * 5), (value) => GameObject.Find(objName).transform.localScale = value, Vector3.one, 1f)
                            .SetEase(Ease.OutBounce).OnComplete(() =>
                            {
                                // After the bounce, the stat text turns green and the message pops
                                // in. The count-up runs, and when it finishes,
                                // CharacterInfoSetting redraws everything one second later.
                                Common.Find(GameObject.Find(objName), "T_Text").GetComponent<UILabel>().color = Color.green;

                                t_overcome.GetComponent<TweenScale>().ResetToBeginning();
                                t_overcome.GetComponent<TweenScale>().Play();

                                StartCoroutine(Common.Increase(agoStat, plus, Common.Find(GameObject.Find(objName), "T_Text").GetComponent<UILabel>(), () =>
                                {
                                    Invoke("CharacterInfoSetting", 1f);
                                }, 2));

                                OverComeCount();

                                // Pulses the widget's T_OverCome child to double size in 0.05 s,
                                // then back down after a 0.6 s delay.
                                DOTween.To(() => Vector3.one, (value) => Common.Find(GameObject.Find(objName), "T_OverCome").transform.localScale = value, (Vector3.one * 2), 0.05f)
                                       .SetEase(Ease.Linear).SetId("Scale").OnComplete(() =>
                                       {
                                           DOTween.To(() => (Vector3.one * 2), (value) => Common.Find(GameObject.Find(objName), "T_OverCome").transform.localScale = value, Vector3.one, 0.05f)
                                                  .SetEase(Ease.Linear).SetDelay(0.6f).Play();
                                       }).Play();

                                // Input is re-enabled when the bounce ends, while the count-up and
                                // pulse are still running.
                                MainManager.ButtonSwitch = true;
                                scrollview.enabled = true;
                            }).Play();
                    }
                    else
                    {
                        GameObject msgPopup = Common.PopupCreate("Popup_Message");
                        msgPopup.GetComponent<MessagePopup>().Init("notenoughgold", true);
                    }
                    break;

                case ButtonType.NotOverCome:
                    GameObject msgPopup2 = Common.PopupCreate("Popup_Message");
                    msgPopup2.GetComponent<MessagePopup>().Init("notforsalepopup2", true);
                    break;
            }
        }
    }

    // Information will disable
    void ShowComboPopup()
    {
        // Target of the delayed Invoke calls: it only hides the info bubble.
        sp_info.SetActive(false);
    }

    public void CheckMove(GameObject obj)
    {
        // Reparents the check mark to the given item, offsets it to the item's upper left, and
        // resets its scale relative to the new parent.
        sp_check.transform.parent = obj.transform;
        sp_check.transform.localPosition = new Vector3(-70, 70, 0);
        sp_check.transform.localScale = Vector3.one;

        sp_check.SetActive(true);
    }

    public void CheckHide()
    {
        sp_check.SetActive(false);
    }

    /// <summary>
    /// Redraws every per-character widget for select and picks type from ownership and view mode,
    /// then ButtonRefresh draws the button for that type. Tweens, invokes and mode switches all
    /// call it after changing state.
    /// </summary>
    public void CharacterInfoSetting()
    {
        int index = UserData.EncToDecInt(select);

        if (index == 15)
            t_name.text = Localization.Get("charname" + index + "J");
        else
            t_name.text = Localization.Get("charname" + index);

        // Attribute column 8 holds the tier sprite name, falling back to "tier1" when empty.
        // ButtonRefresh also uses it as a localization key.
        t_name.parent.GetComponent<UISprite>().spriteName = (UserData.characterAttribute[index][8] == string.Empty ? "tier1"
                                                            : UserData.characterAttribute[index][8]);

        if (UserData.EnctoDecBool(UserData.charInfo[index].own))
        {
            // The level is the first element of the array that UserLevelExpDemandExp returns.
            t_level.text = "LV." + UserData.UserLevelExpDemandExp(index)[0];

            t_dmg.color = Color.white;
            t_hp.color = Color.white;
            t_cri.color = Color.white;
            t_cp.color = Color.white;
            t_evs.color = Color.white;

            // Each line shows the base value, then the bonus total (equipment + artifact +
            // overcome) wrapped in NGUI's green colour tag "[00ff00]...[-]".
            t_dmg.text = UserData.GetMinAtk(index) + " - " + UserData.GetMaxAtk(index) + " [00ff00](+" + 
                         (UserData.equipItem.MinAtk(true) + Artifact.Atk() + UserData.charInfo[index].overcome.Atk(0)) + ")[-]";
            t_hp.text = UserData.GetHp(index) + " [00ff00](+" + 
                         (UserData.equipItem.Hp(true) + Artifact.Hp() + UserData.charInfo[index].overcome.Hp(0)) + ")[-]";
            t_cri.text = UserData.GetCri(index) + "% [00ff00](+" + 
                         (UserData.equipItem.Cri(true) + Artifact.Cri() + UserData.charInfo[index].overcome.Cri(0)) + ")[-]";
            t_cp.text = UserData.GetCp(index) + "% [00ff00](+" + 
                         (UserData.equipItem.Cp(true) + Artifact.Cp() + UserData.charInfo[index].overcome.Cp(0)) + ")[-]";
            t_evs.text = UserData.GetEvs(index) + "% [00ff00](+" + 
                         (UserData.equipItem.Evs(true) + Artifact.Evs() + UserData.charInfo[index].overcome.Evs(0)) + ")[-]";

            // Priority: overcome mode first, then the event rest state, then Selected or Select.
            // The last test is always true when it is reached.
            if (overComeMode)
            {
                type = ButtonType.LimitOverCome;
                OverComeCount();
            }
            else if (anotherCharEvent && !Artifact.JinBoos() && UserData.EnctoDecBool(UserData.charInfo[index].bossEvent))
            {
                type = ButtonType.AbyssRest;
            }
            else if (index == UserData.SelectCharacter)
            {
                type = ButtonType.Selected;
            }
            else if (index != UserData.SelectCharacter)
            {
                type = ButtonType.Select;
            }

            sp_lock.SetActive(false);

            // Chapter text above 11 is clamped: "14" becomes "11", and that value is both the
            // label and the sprite name. int.Parse throws if the decoded text is not numeric.
            string chapter = Lock.Decrypt(UserData.charInfo[index].chapter);
            chapter = (int.Parse(chapter) > 11 ? "11" : chapter);

            sp_chapter.transform.Find("T_Chapter").GetComponent<UILabel>().text = chapter;
            sp_chapter.GetComponent<UISprite>().spriteName = chapter;

            sp_chapter.SetActive(true);

            if (Localization.Exists("specialtalent" + index))
            {
                t_info.SetActive(true);
                t_info.GetComponent<UILabel>().text = Localization.Get("specialtalent" + index);
            }
            else
            {
                t_info.SetActive(false);
            }
        }
        else
        {
            // Unowned characters are previewed at level 300. Crit, cp and evs are computed with 1
            // as the second argument instead.
            t_level.text = "LV.300";

            t_dmg.text = UserData.GetMinAtk(index, 300) + " - " + UserData.GetMaxAtk(index, 300) + " [00ff00](+" + 
                         (UserData.equipItem.MinAtk(true) + Artifact.Atk()) + ")[-]";
            t_hp.text = UserData.GetHp(index, 300) + " [00ff00](+" + 
                         (UserData.equipItem.Hp(true) + Artifact.Hp() + UserData.charInfo[index].overcome.Hp(0)) + ")[-]";
            t_cri.text = UserData.GetCri(index, 1) + "% " + " [00ff00](+" + 
                         (UserData.equipItem.Cri(true) + Artifact.Cri() + UserData.charInfo[index].overcome.Cri(0)) + ")[-]";
            t_cp.text = UserData.GetCp(index, 1) + "% " + " [00ff00](+" + 
                         (UserData.equipItem.Cp(true) + Artifact.Cp() + UserData.charInfo[index].overcome.Cp(0)) + ")[-]";
            t_evs.text = UserData.GetEvs(index, 1) + "% " + " [00ff00](+" + 
                         (UserData.equipItem.Evs(true) + Artifact.Evs() + UserData.charInfo[index].overcome.Evs(0)) + ")[-]";

            if (overComeMode)
            {
                type = ButtonType.NotOverCome;
                OverComeCount();
            }
            else if (index != 15 && index != 16)
            {
                type = ButtonType.Buy;
            }
            else
            {
                type = ButtonType.NotBuy;
            }
            
            sp_lock.SetActive(true);
            sp_chapter.SetActive(false);
            
            // In overcome view, t_info visibility is left as UITransform set it.
            if(overComeMode == false)
                t_info.SetActive(true);
        }

        if (index != 15)
            t_combo.text = Localization.Get("characterskillname" + index);
        else
            t_combo.text = Localization.Get("characterskillname" + index + "J");

        ButtonRefresh();
    }

    void Close()
    {
        // An active gold label means the overcome view is open, so Close steps back to the basic
        // view instead of closing.
        if (t_gold.activeSelf == true)
        {
            UITransform(true);
            return;
        }

        MainManager.Refresh();
        MainManager.instance.ui_main.SetActive(true);

        // Turns background scrolling back on and sets the main character to the run animation.
        for (int i = 0; i < 5; i++)
            MainManager.instance.Bg[i].GetComponent<BgOffset>().enabled = true;

        MainManager.instance.mainCharacter.GetComponent<SkeletonAnimation>().AnimationName = "Run";

        if (anotherCharEvent)
        {
            MainManager.situ = HelpPopup.Situation.None;
            // This local popup shadows the static field of the same name.
            GameObject popup = Common.PopupCreate("Popup_Congratulation");
            popup.GetComponent<CongratulationPopup>().Init(CongratulationPopup.Type.Adventure);
        }

        Destroy(gameObject);
    }

    void OverComeCount()
    {
        // Writes the total overcome count onto the matching grid item, formatted with N0 (1234
        // becomes "+1,234"), and each stat's decoded count beside its stat line.
        int index = UserData.EncToDecInt(select);

        for (int i = 0; i < grid.transform.childCount; i++)
        {
            if (index == grid.transform.GetChild(i).GetComponent<CharacterItem>().index)
            {
                grid.transform.GetChild(i).GetComponent<CharacterItem>().t_overcome.text = "+" + UserData.charInfo[index].overcome.TotalOverComeCount().ToString("N0");
            }
        }

        t_dmggovercom.text = "+" + Lock.Decrypt(UserData.charInfo[index].overcome.atk);
        t_hpgovercom.text = "+" + Lock.Decrypt(UserData.charInfo[index].overcome.hp);
        t_crigovercom.text = "+" + Lock.Decrypt(UserData.charInfo[index].overcome.cri);
        t_cpgovercom.text = "+" + Lock.Decrypt(UserData.charInfo[index].overcome.cp);
        t_evsgovercom.text = "+" + Lock.Decrypt(UserData.charInfo[index].overcome.evs);
    }

    /// <summary>
    /// true shows the basic view and false the overcome view. The false case moves info down 70 and
    /// the name plate from y 410 to 350. overComeMode is set before the final redraw so type
    /// matches the new mode.
    /// </summary>
    void UITransform(bool basic)
    {
        if (basic)
        {
            info.transform.localPosition = Vector3.zero;
            t_name.transform.parent.localPosition = new Vector3(0f, 410f, 0f);
        }
        else
        {
            info.transform.localPosition = new Vector3(0f, -70f, 0f);
            t_name.transform.parent.localPosition = new Vector3(0f, 350f, 0f);
        }

        for (int i = 0; i < grid.transform.childCount; i++)
        {
            grid.transform.GetChild(i).GetComponent<CharacterItem>().t_overcome.gameObject.SetActive(!basic);
        }

        overComeMode = !basic;

        t_level.gameObject.SetActive(basic);
        bt_upgrade.SetActive(basic);

        limitOverCome.SetActive(!basic);
        t_gold.SetActive(!basic);
        // The gold label is refreshed on every switch, so it reflects spending made in the other
        // view.
        t_gold.GetComponent<UILabel>().text = UserData.UserGold.ToString("N0");

        sp_combo.SetActive(basic);

        t_info.SetActive(basic);

        t_dmggovercom.gameObject.SetActive(!basic);
        t_hpgovercom.gameObject.SetActive(!basic);
        t_crigovercom.gameObject.SetActive(!basic);
        t_cpgovercom.gameObject.SetActive(!basic);
        t_evsgovercom.gameObject.SetActive(!basic);

        t_overcome.gameObject.SetActive(!basic);

        CharacterInfoSetting();
    }

    void ButtonRefresh()
    {
        UILabel label = bt_character.GetComponentInChildren<UILabel>();

        // The buy label is the localized tier name, a space, and then the localized "buy" word.
        if (type == ButtonType.Buy)
        {
            label.text = Localization.Get("buy");
            string buyString = label.text;

            label.text = Localization.Get(UserData.characterAttribute[UserData.EncToDecInt(select)][8]);
            label.text = label.text + " " + buyString;
        }
        else if (type == ButtonType.Select)
        {
            label.text = Localization.Get("select");
        }
        else if (type == ButtonType.Selected)
        {
            label.text = Localization.Get("selected");
        }
        else if (type == ButtonType.NotBuy)
        {
            label.text = Localization.Get("notbuy");
        }
        else if (type == ButtonType.AbyssRest)
        {
            label.text = Localization.Get("abyssrest");
        }
        else if (type == ButtonType.LimitOverCome)
        {
            // The overcome label is the price formatted with N0 plus "G", e.g. "12,000G".
            label.text = UserData.charInfo[UserData.EncToDecInt(select)].overcome.Price().ToString("N0") + "G";
        }
        else if (type == ButtonType.NotOverCome)
        {
            label.text = Localization.Get("notovercome");
        }

        // The sprite is the type's prefix plus "off", e.g. Select gives "BT_Green_off".
        bt_character.GetComponent<UIButton>().normalSprite = buttonColor[(int)type] + "off";
    }
}
