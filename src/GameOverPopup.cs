/*
 * Runs the game-over popup. Start picks one panel: a raid character swap, a raid extra-attempt
 * purchase, a continue paid by ad or gold, or a random in-app offer when continuing is not
 * allowed. Start records the choice in continueprice and in the static InAppItem (stored
 * encrypted), and the button handlers read both later. OnContinue restarts through GameManager
 * after an ad, after a gold charge or directly. OnRaid uses the character chosen in Start, and
 * OnClose returns to the Main scene. MainManager.ButtonSwitch gates the handlers: Start sets it
 * true and OnBuy clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GameOverPopup : MonoBehaviour
{
	public enum ContinuePrice
	{
		AD,
		GOLD
	}

	public enum InAppPurchaseList
	{
		Continue,
		Exp,
		Equip,
		Character,
		BloodSteal
	}

	public static GameObject popup;

	public UILabel t_adcontinue;

	public GameObject sp_gameover;

	public GameObject inappcharacter;

	public GameObject adcontinue;

	public GameObject inapp;

	public GameObject result;

	public GameObject raid;

	public GameObject inappraid;

	public GameObject bt_continue;

	public GameObject bt_ok;

	/// <summary>
	/// -1 means no character. Start sets it to the enabled raid character with the highest exp, and
	/// OnRaid uses it as an index.
	/// </summary>
	public int raidSelectChar = -1;

	/// <summary>
	/// Gold cost of one continue, kept encrypted and decoded with EncToDecInt each time it is
	/// checked or charged.
	/// </summary>
	private string price = Lock.Encrypt("100");

	/// <summary>
	/// Encrypted product id that OnBuy passes to ShopManager.Purchase. It is "empty" when nothing
	/// is on offer.
	/// </summary>
	public static string InAppItem = Lock.Encrypt("empty");

	/// <summary>
	/// Static, so the count carries over between popups. OnClose uses it to try a Google Play
	/// connection on every second close.
	/// </summary>
	private static int mainCount = 0;

	/// <summary>
	/// Character numbers in the offered pack, used to build prefab names in CharacterCreate.
	/// </summary>
	public static int[] inappchar;

	/// <summary>
	/// OnContinue checks these flags in the order Vungle, Unity, AdMob, AdColony. Start sets the
	/// Vungle flag when an ad is available.
	/// </summary>
	private bool enableUnityADS;

	private bool enableAdColonyADS;

	private bool enableAdMobADS;

	private bool enableVungleADS;

	/// <summary>
	/// Starts as AD, the first enum value, unless Start switches it to GOLD.
	/// </summary>
	private GameOverPopup.ContinuePrice continueprice;

	private void Start()
	{
		popup = base.gameObject;
		MainManager.ButtonSwitch = true;
		this.bt_ok.SetActive(false);
		this.result.SetActive(false);
		this.inappcharacter.SetActive(false);
		this.inapp.SetActive(false);
		this.raid.SetActive(false);
		this.adcontinue.SetActive(true);
		if (RaidData.RaidBattle)
		{
			// Starting at -1 lets any character with exp 0 or more win. The strict < keeps the
			// earlier one on ties: characters 0 and 2 both at exp 50 select 0.
			int bestExp = -1;
			for (int i = 0; i < RaidData.EnableChar.Length; i++)
			{
				if (UserData.EnctoDecBool(RaidData.EnableChar[i]))
				{
					int exp = UserData.EncToDecInt(UserData.charInfo[i].exp);
					if (bestExp < exp)
					{
						bestExp = exp;
						this.raidSelectChar = i;
					}
				}
			}
			// No enabled character is left. If a continue is still allowed, the popup offers the
			// raid one-more purchase and uses up the continue. Otherwise it falls through to the
			// normal flow below.
			if (this.raidSelectChar == -1)
			{
				if (GameManager.instance.ContinueEnable)
				{
					GameOverPopup.InAppItem = Lock.Encrypt("RaidOneMore");
					this.adcontinue.SetActive(false);
					this.inappraid.SetActive(true);
					GameManager.instance.ContinueEnable = false;
					return;
				}
			}
			else
			{
				this.adcontinue.SetActive(false);
				this.raid.SetActive(true);
				return;
			}
		}
		// Clears any raid item left from an earlier popup so OnBuy cannot buy it by mistake.
		GameOverPopup.InAppItem = Lock.Encrypt("empty");
		if (Vungle.isAdvertAvailable())
		{
			this.enableVungleADS = true;
		}
		SoundManager.StopMusicImmediately();
		SoundManager.PlaySFX("GameOver", false, 0f, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck, 0f, 1f);
		this.t_adcontinue.text = Localization.Get("adcontinue");
		this.bt_continue.GetComponentInChildren<UILabel>().text = Localization.Get("continue");
		// The owned continue bonus makes the continue free: the button stays, and OnContinue skips
		// payment because ContinueBonus is set.
		if (GameManager.instance.ContinueEnable && UserData.inapplist.ContinueBonus)
		{
			this.t_adcontinue.text = Localization.Get("notadcontinue");
			return;
		}
		if (GameManager.instance.ContinueEnable && (this.enableAdColonyADS || this.enableUnityADS || this.enableAdMobADS || this.enableVungleADS) && !UserData.inapplist.ContinueBonus)
		{
			this.continueprice = GameOverPopup.ContinuePrice.AD;
			this.t_adcontinue.text = Localization.Get("adcontinue");
			this.bt_continue.GetComponentInChildren<UILabel>().text = Localization.Get("continue");
			return;
		}
		// With continue allowed but no ad available, the continue costs gold.
		if (!GameManager.instance.ContinueEnable)
		{
			this.bt_continue.SetActive(false);
		}
		else if (GameManager.instance.ContinueEnable && !this.enableAdColonyADS && !this.enableUnityADS && !this.enableAdMobADS && !this.enableVungleADS)
		{
			this.t_adcontinue.text = Localization.Get("goldcontinue");
			this.continueprice = GameOverPopup.ContinuePrice.GOLD;
			this.bt_continue.GetComponentInChildren<UILabel>().text = Localization.Get("goldcontinuebt");
		}
		// Random offers appear only when the continue button was hidden.
		if (!GameManager.instance.ContinueEnable)
		{
			this.InAppProductRandomShow();
		}
	}

	private void InAppProductRandomShow()
	{
		List<GameOverPopup.InAppPurchaseList> list = new List<GameOverPopup.InAppPurchaseList>();
		// Only bonuses the user does not own yet go into the pool.
		if (!UserData.inapplist.ContinueBonus)
		{
			list.Add(GameOverPopup.InAppPurchaseList.Continue);
		}
		if (!UserData.inapplist.ExpBonus)
		{
			list.Add(GameOverPopup.InAppPurchaseList.Exp);
		}
		if (!UserData.inapplist.EquipBonus)
		{
			list.Add(GameOverPopup.InAppPurchaseList.Equip);
		}
		if (!UserData.inapplist.BloodStealBonus)
		{
			list.Add(GameOverPopup.InAppPurchaseList.BloodSteal);
		}
		UserData.CharacterInfo[] charInfo = UserData.charInfo;
		// The character pack is offered only when none of characters 10 to 13 is owned.
		if (!UserData.EnctoDecBool(charInfo[10].own) && !UserData.EnctoDecBool(charInfo[11].own) && !UserData.EnctoDecBool(charInfo[12].own) && !UserData.EnctoDecBool(charInfo[13].own))
		{
			list.Add(GameOverPopup.InAppPurchaseList.Character);
		}
		if (list.Count > 0)
		{
			if (UnityEngine.Random.Range(0, 100) >= 100)
			{
				return;
			}
			// Uniform pick: with three entries, each has index 0, 1 or 2 with equal chance.
			int index = UnityEngine.Random.Range(0, list.Count);
			if (list[index] == GameOverPopup.InAppPurchaseList.Character)
			{
				// RandomCharacterPack sets InAppItem first, so the decrypt below reads
				// "CharacterPack1".
				this.RandomCharacterPack();
				ShopManager.bonus = Lock.Encrypt("1000");
				string item = Lock.Decrypt(GameOverPopup.InAppItem);
				this.inappcharacter.SetActive(true);
				this.inappcharacter.GetComponent<InAppCharacterPanel>().Show(item);
			}
			else
			{
				// The enum name is the product id, e.g. Exp becomes "Exp".
				GameOverPopup.InAppItem = Lock.Encrypt(list[index].ToString());
				this.inapp.SetActive(true);
				this.inapp.GetComponent<InAppPanel>().Show(list[index].ToString());
			}
			this.t_adcontinue.gameObject.SetActive(false);
		}
		else
		{
			// Nothing left to sell. The integer Range excludes 4, so the key is one of gameover0
			// to gameover3.
			this.t_adcontinue.text = Localization.Get("gameover" + UnityEngine.Random.Range(0, 4));
		}
	}

	public void OnComplete()
	{
		// Invoke looks the method up by name, so OkButton must keep its name.
		base.Invoke("OkButton", 1f);
	}

	public void OkButton()
	{
		this.bt_ok.gameObject.SetActive(true);
	}

	public void OnClose()
	{
		// Example while not connected: closes 1 and 3 skip the connection attempt, and closes 2
		// and 4 try it.
		GameOverPopup.mainCount++;
		if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED && GameOverPopup.mainCount > 0 && GameOverPopup.mainCount % 2 == 0)
		{
			SA_Singleton<GooglePlayConnection>.instance.connect();
		}
		UnityEngine.Application.LoadLevel("Main");
		SoundManager.StopSFX();
	}

	public void OnContinue()
	{
		if (!MainManager.ButtonSwitch)
		{
			return;
		}
		IgaworksManager.AdbrixFirst("Continue");
		IgaworksManager.AdbrixRetention("Continue");
		// The continue is used up before payment. A failed gold check still leaves it spent.
		GameManager.instance.ContinueEnable = false;
		AdColonyManager.situation = "GameOver";
		// Payment applies only on Android or iPhone without the continue bonus. Every other case
		// restarts for free.
		if ((UnityEngine.Application.platform == RuntimePlatform.Android || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) && !UserData.inapplist.ContinueBonus)
		{
			if (this.continueprice == GameOverPopup.ContinuePrice.AD)
			{
				if (this.enableVungleADS)
				{
					VungleADSManager.PlayAds(false, base.gameObject);
					return;
				}
				else if (this.enableUnityADS)
				{
					UnityAdsManager.Show(base.gameObject);
					return;
				}
				else if (this.enableAdMobADS)
				{
					GoogleAdMobManager.Instance.Show(base.gameObject);
					return;
				}
				else if (this.enableAdColonyADS)
				{
					UnityEngine.GameObject.Find("AdColonyManager").GetComponent<AdColonyManager>().PlayAVideo(base.gameObject);
					return;
				}
				else
				{
					// AD was chosen but no network is flagged, so the game restarts anyway.
					GameManager.instance.ReStart();
					AdColonyManager.situation = string.Empty;
					UnityEngine.Object.Destroy(base.gameObject);
				}
			}
			else if (UserData.UserGold >= UserData.EncToDecInt(this.price))
			{
				// With price 100 and 150 gold, 50 remains.
				UserData.UserGold -= UserData.EncToDecInt(this.price);
				MainManager.Refresh();
				GameManager.instance.ReStart();
				AdColonyManager.situation = string.Empty;
				UnityEngine.Object.Destroy(base.gameObject);
			}
			else
			{
				// The popup stays open and the continue is not restored.
				Common.PopupCreate("Popup_Message").GetComponent<MessagePopup>().Init("notenoughgold", true);
			}
		}
		else
		{
			GameManager.instance.ReStart();
			AdColonyManager.situation = string.Empty;
			UnityEngine.Object.Destroy(base.gameObject);
		}
		// Reached by the gold, fallback and not-enough-gold paths. The ad branches return before
		// it.
		SoundManager.StopSFX();
	}

	public void OnBuy(GameObject control)
	{
		if (MainManager.ButtonSwitch)
		{
			// Cleared so repeated taps are ignored while the purchase runs.
			MainManager.ButtonSwitch = false;
			MainManager.loadingPopup = Common.PopupCreate("Popup_Loading");
			ShopManager.Instance.Purchase(Lock.Decrypt(GameOverPopup.InAppItem), string.Empty);
			SoundManager.StopSFX();
		}
	}

	public void OnRaid()
	{
		if (MainManager.ButtonSwitch)
		{
			// Uses raidSelectChar, which is valid here because the raid panel is shown only when
			// Start found a character. The character is marked used and becomes the selected one.
			RaidData.EnableChar[this.raidSelectChar] = Lock.Encrypt("false");
			RaidData.EnableCount--;
			UserData.selectCharacter = Lock.Encrypt(string.Empty + this.raidSelectChar);
			RaidData.CharacterChange();
			GameManager.instance.ReStart();
			SoundManager.StopSFX();
			GameOverPopup[] popups = UnityEngine.Object.FindObjectsOfType<GameOverPopup>();
			// Destroys every GameOverPopup in the scene, not only this one.
			for (int i = popups.Length - 1; i >= 0; i--)
			{
				UnityEngine.Object.Destroy(popups[i].gameObject);
			}
		}
	}

	private void RandomCharacterPack()
	{
		GameOverPopup.InAppItem = Lock.Encrypt("CharacterPack1");
		GameOverPopup.inappchar = new int[]
		{
			10,
			11,
			12,
			13
		};
		this.CharacterCreate(GameOverPopup.inappchar.Length);
	}

	/// <summary>
	/// Hides the game-over sprite and places count character models in a row. x is -165 + 110·i,
	/// giving -165, -55, 55, 165; z is |−0.002 + 0.001·i|, giving 0.002, 0.001, 0, 0.001.
	/// </summary>
	private void CharacterCreate(int count)
	{
		this.sp_gameover.SetActive(false);
		int posY = 210;
		for (int i = 0; i < count; i++)
		{
			// The path comes from the character number, e.g. "Characters/Character10".
			GameObject prefab = (GameObject)Resources.Load("Characters/Character" + GameOverPopup.inappchar[i], typeof(GameObject));
			GameObject character = (GameObject)UnityEngine.Object.Instantiate(prefab);
			character.layer = 10;
			character.transform.parent = this.inappcharacter.transform;
			character.transform.localScale = Vector3.one * 512f;
			character.transform.localPosition = new Vector3(-165 + i * 110, posY, Mathf.Abs(-0.002f + i * 0.001f));
		}
	}
}
