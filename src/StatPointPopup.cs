/*
 * Lets the player raise one stat after a level-up. Start picks three of six stat indices (minatk,
 * maxatk, hp, cri, cp, evs as 0 to 5), skipping cri or evs once they reach their limits, adds
 * random extra bonuses, labels each button with its gain and tweens the buttons in. A chosen
 * handler adds bonus times levelupCount to the character's encrypted stat, and End saves, resets
 * levelupCount and either resumes the game result flow or closes both this popup and
 * SoloCharacterPopup. Until the level tutorial is cleared, fixed choices and hint steps lead the
 * player to HP.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class StatPointPopup : MonoBehaviour {

	public static GameObject popup;
	/// <summary>
	/// Encrypted multiplier for the stat bonus, reset to 1 in End; with levelupCount 3 and a bonus
	/// of 2 the stat rises by 6.
	/// </summary>
	public static string levelupCount = Lock.Encrypt("1");

	public GameObject[] buttons;
	private List<int> offered = new List<int>();
	/// <summary>
	/// One bonus per stat index, each starting at encrypted 1 in Start.
	/// </summary>
	private string[] bonus = new string[6];
	private int selectCharacter;
	/// <summary>
	/// Positions for the three offered buttons, top to bottom, in the order they sit in offered.
	/// </summary>
	private Vector3[] locations =
	{
		new Vector3(0, 85, 0),
		new Vector3(0, -74, 0),
		new Vector3(0, -245, 0),
	};

	public GameObject sp_tuto;
	public UILabel t_text;
	public GameObject sp_touch;
	private int tutoCount;

	private void Start()
	{
		popup = this.gameObject;
		for (int i = 0; i < buttons.Length; i++)
		{
			buttons[i].SetActive(false);
		}
		for (int i = 0; i < bonus.Length; i++)
		{
			bonus[i] = Lock.Encrypt("1");
		}
		sp_tuto.SetActive(false);
		
		// Cri is left out once GetCri() or the selected character's Cri(false) reaches its limit;
		// Evs is handled the same way below.
		bool excludeCri = false;
		if (UserData.GetCri() >= 100f) 				excludeCri = true;
		if (!excludeCri) if (UserData.charInfo[UserData.SelectCharacter].Cri(false) >= 165) 				excludeCri = true;

		bool excludeEvs = false;
		if (UserData.GetEvs() >= 75f) 				excludeEvs = true;
		if (!excludeEvs) if (UserData.charInfo[UserData.SelectCharacter].Evs(false) >= 96) 				excludeEvs = true;
		
		// When opened from SoloCharacterPopup the gacha-selected character is raised; otherwise
		// the currently selected one.
		if (SoloCharacterPopup.popup) 				selectCharacter = UserData.EncToDecInt(GachaControl.select);
		else 			selectCharacter = UserData.SelectCharacter;
		UserData.CharacterInfo info = UserData.charInfo[selectCharacter];
		
		if (UserData.LevelTutoClear)
		{
			// Draws until three distinct stats are found, undoing i on each rejected roll; at most
			// two stats are excluded, so four remain and the loop always ends.
			for (int i = 0; i < 3; i++)
			{
				int rand = Random.Range (0, 6);
				if (excludeCri && rand == 3)
				{
					i--;
				}
				else if (excludeEvs && rand == 5)
				{
					i--;
				}
				else
				{
					if (!offered.Contains (rand))
						offered.Add (rand);
					else
						i--;
				}
			}
			
			// Two 50% rolls each add 1 to a random offered stat, and both may hit the same one, so
			// a bonus ends at 1, 2 or 3.
			for (int i = 0; i < 2; i++)
			{
				if (Random.Range (0, 100) < 50)
				{
					int stat = offered[Random.Range (0, offered.Count)];
					bonus[stat] = UserData.EncPlus(bonus[stat], 1);
				}
			}
		}
		else
		{
			// Tutorial path: always indices 0, 1 and 2, with the HP bonus raised to 2.
			offered.Add (0);
			offered.Add (1);
			offered.Add (2);
			bonus[2] = UserData.EncPlus(bonus[2], 1);
		}
		
		// Each label shows the gain as the stat computed with the raised base minus the current
		// stat.
		int levelupResult = UserData.EncToDecInt(levelupCount);
		foreach (int i in offered)
		{
			if (i == 0)
			{
				buttons[0].transform.Find("Label").GetComponent<UILabel>().text 
					= Localization.Get("minatk") + "\n+"
						+ (UserData.GetMinAtk(selectCharacter, info.MinAtk(false) + UserData.EncToDecInt(bonus[0]) * levelupResult)
						- UserData.GetMinAtk(selectCharacter));
			}
			else if (i == 1)
			{
				buttons[1].transform.Find("Label").GetComponent<UILabel>().text 
					= Localization.Get("maxatk") + "\n+"
						+ (UserData.GetMaxAtk(selectCharacter, info.MaxAtk() + UserData.EncToDecInt(bonus[1]) * levelupResult)
					   - UserData.GetMaxAtk(selectCharacter));
			}
			else if (i == 2)
			{
				buttons[2].transform.Find("Label").GetComponent<UILabel>().text 
					= Localization.Get("hp") + "\n+"
						+ (UserData.GetHp(selectCharacter, info.Hp(false) + UserData.EncToDecInt(bonus[2]) * levelupResult)
						- UserData.GetHp(selectCharacter));
			}
			else if (i == 3)
			{
				// Percent stats round to one decimal: a gain of 1.26 becomes 12.6, rounds to 13,
				// and shows as 1.3%.
				buttons[3].transform.Find("Label").GetComponent<UILabel>().text 
					= Localization.Get("cri") + "\n+"
						+ ((Mathf.Round((UserData.GetCri(selectCharacter, info.Cri(false) + UserData.EncToDecInt(bonus[3]) * levelupResult)
						- UserData.GetCri(selectCharacter)) * 10)) / 10f) + "%";
			}
			else if (i == 4)
			{
				buttons[4].transform.Find("Label").GetComponent<UILabel>().text 
					= Localization.Get("cp") + "\n+"
						+ ((Mathf.Round((UserData.GetCp(selectCharacter, info.Cp(false) + UserData.EncToDecInt(bonus[4]) * levelupResult)
						- UserData.GetCp(selectCharacter)) * 10)) / 10f) + "%";
			}
			else if (i == 5)
			{
				buttons[5].transform.Find("Label").GetComponent<UILabel>().text 
					= Localization.Get("evs") + "\n+"
						+ ((Mathf.Round((UserData.GetEvs(selectCharacter, info.Evs(false) + UserData.EncToDecInt(bonus[5]) * levelupResult)
						- UserData.GetEvs(selectCharacter)) * 10)) / 10f) + "%";
			}
			
		}
		// Buttons whose bonus exceeds 1 get the BT_Bigblue_off sprite, which in the tutorial is
		// the HP button.
		for (int i = 0; i < 6; i++)
		{
			if (UserData.EncToDecInt(bonus[i]) > 1)
			{
				buttons[i].GetComponent<UIButton>().normalSprite = "BT_Bigblue_off";
			}
		}

		// offered holds exactly three entries here, whichever path filled it.
		buttons[offered[0]].SetActive(true);
		buttons[offered[1]].SetActive(true);
		buttons[offered[2]].SetActive(true);

		buttons[offered[0]].transform.localPosition = locations[0];
		buttons[offered[1]].transform.localPosition = locations[1];
		buttons[offered[2]].transform.localPosition = locations[2];
		StartCoroutine(ButtonTweenEvent());
	}

	/// <summary>
	/// After 0.2 s, scales the three buttons from zero to full size over 0.5 s each, starting 0.3 s
	/// apart; the last tween's completion calls OnTweenComplete.
	/// </summary>
	private IEnumerator ButtonTweenEvent()
	{
		yield return new WaitForSeconds(0.2f);
		buttons[offered[0]].SetActive(true);
		DG.Tweening.DOTween.To(() => 
		                       {
									return Vector3.zero;
								}, value => 
		                       {
									buttons[offered[0]].transform.localScale = value;
								}, new Vector3(1, 1, 1), 0.5f).SetEase(DG.Tweening.Ease.InQuad).Play();
		yield return new WaitForSeconds(0.3f);
		DG.Tweening.DOTween.To(() => 
		                       {
									return Vector3.zero;
								}, value => 
		                       {
									buttons[offered[1]].transform.localScale = value;
								}, new Vector3(1, 1, 1), 0.5f).SetEase(DG.Tweening.Ease.InQuad).Play();
		yield return new WaitForSeconds(0.3f);
		buttons[offered[1]].SetActive(true);
		buttons[offered[2]].SetActive(true);
		DG.Tweening.DOTween.To(() => 
		                       {
									return Vector3.zero;
								}, value => 
		                       {
									buttons[offered[2]].transform.localScale = value;
								}, new Vector3(1, 1, 1), 0.5f).SetEase(DG.Tweening.Ease.InQuad).OnComplete(OnTweenComplete).Play();
		yield return null;
	}

	public void OnTweenComplete()
	{
		// In the tutorial the three buttons are disabled and the first hint, leveltuto0, is shown
		// until OnTuto advances it.
		if (!UserData.LevelTutoClear)
		{
			buttons[0].GetComponent<UIButton>().enabled = false;
			buttons[1].GetComponent<UIButton>().enabled = false;
			buttons[2].GetComponent<UIButton>().enabled = false;
			sp_tuto.SetActive(true);
			t_text.text = Localization.Get("leveltuto" + tutoCount);
			sp_touch.transform.localPosition = new Vector3(223, -62, 0);
		}
	}

	/// <summary>
	/// Raises minAtk by bonus times levelupCount, then passes the new stored value and the
	/// unmultiplied bonus to End; the target label is looked up only when a GameManager exists.
	/// </summary>
	public void OnMinAtk()
	{
		int levelupResult = UserData.EncToDecInt(levelupCount);
		Transform pos = null;
		int original = 0;
		int plus = 0;
		UserData.EncPlus(ref UserData.charInfo[selectCharacter].minAtk, UserData.EncToDecInt(bonus[0]) * levelupResult);
		if (GameManager.instance)
		{
			pos = GameManager.instance.character.t_atk.transform;
		}
		original = UserData.EncToDecInt(UserData.charInfo[selectCharacter].minAtk);
		plus = UserData.EncToDecInt(bonus[0]);
		End(pos, original, plus);
	}
	
	public void OnMaxAtk()
	{
		int levelupResult = UserData.EncToDecInt(levelupCount);
		Transform pos = null;
		int original = 0;
		int plus = 0;
		UserData.EncPlus(ref UserData.charInfo[selectCharacter].maxAtk, UserData.EncToDecInt(bonus[1]) * levelupResult);
		if (GameManager.instance)
		{
			pos = GameManager.instance.character.t_atk.transform;
		}
		original = UserData.EncToDecInt(UserData.charInfo[selectCharacter].maxAtk);
		plus = UserData.EncToDecInt(bonus[1]);
		End(pos, original, plus);
	}
	
	public void OnHp()
	{
		int levelupResult = UserData.EncToDecInt(levelupCount);
		Transform pos = null;
		int original = 0;
		int plus = 0;
		// Unlike the other handlers, HP reads original before the increase and records the
		// previous max HP in agoMaxHP.
		original = UserData.EncToDecInt(UserData.charInfo[selectCharacter].hp);
		UserData.EncPlus(ref UserData.charInfo[selectCharacter].hp, UserData.EncToDecInt(bonus[2]) * levelupResult);
		if (GameManager.instance)
		{
			GameManager.instance.character.agoMaxHP = UserData.GetHp(UserData.SelectCharacter, original);
			pos = Common.Find(GameManager.instance.character.pb_hp.gameObject, "T_UserHp").transform;
		}
		plus = UserData.EncToDecInt(bonus[2]);
		End(pos, original, plus);
	}
	
	public void OnCri()
	{
		int levelupResult = UserData.EncToDecInt(levelupCount);
		Transform pos = null;
		int original = 0;
		int plus = 0;
		UserData.EncPlus(ref UserData.charInfo[selectCharacter].cri, UserData.EncToDecInt(bonus[3]) * levelupResult);
		// The achievement check runs after the raise, on the total from GetCri(); OnEvs does the
		// same at 50.
		if (UserData.GetCri() >= 100f)
		{
			AchievementManager.SubmitCrit100();
		}
		if (GameManager.instance)
		{
			pos = GameManager.instance.character.t_critical.transform;
		}
		original = UserData.EncToDecInt(UserData.charInfo[selectCharacter].cri);
		plus = UserData.EncToDecInt(bonus[3]);
		End(pos, original, plus);
	}
	
	public void OnCp()
	{
		int levelupResult = UserData.EncToDecInt(levelupCount);
		Transform pos = null;
		int original = 0;
		int plus = 0;
		UserData.EncPlus(ref UserData.charInfo[selectCharacter].cp, UserData.EncToDecInt(bonus[4]) * levelupResult);
		if (GameManager.instance)
		{
			pos = GameManager.instance.character.t_criticalpower.transform;
		}
		original = UserData.EncToDecInt(UserData.charInfo[selectCharacter].cp);
		plus = UserData.EncToDecInt(bonus[4]);
		End(pos, original, plus);
	}
	
	public void OnEvs()
	{
		int levelupResult = UserData.EncToDecInt(levelupCount);
		Transform pos = null;
		int original = 0;
		int plus = 0;
		UserData.EncPlus(ref UserData.charInfo[selectCharacter].evs, UserData.EncToDecInt(bonus[5]) * levelupResult);
		if (UserData.GetEvs() >= 50f)
		{
			AchievementManager.SubmitEvs50();
		}
		if (GameManager.instance)
		{
			pos = GameManager.instance.character.t_evasion.transform;
		}
		original = UserData.EncToDecInt(UserData.charInfo[selectCharacter].evs);
		plus = UserData.EncToDecInt(bonus[5]);
		End(pos, original, plus);
	}

	private void End(Transform pos, int original, int plus)
	{
		// Resetting to 1 means the next level-up starts from a single multiplier; the tutorial is
		// marked cleared whichever stat was picked.
		levelupCount = Lock.Encrypt("1");
		SoundManager.PlaySFX("StatSound");
		UserData.LevelTutoClear = true;
		UserData.ClassDataSave(UserData.charInfo, "charInfo");
		// Without SoloCharacterPopup this runs in the Game scene, so GameManager.instance must
		// exist; the stat animation plays and the CharacterRun coroutine resumes by name.
		if (!SoloCharacterPopup.popup)
		{
			UserData.LevelTutoClear = true;
			GameManager.instance.StatAnimation(pos, original, plus);
			GameManager.gameResultSystem.StartCoroutine("CharacterRun");
			Destroy(this.gameObject);
		}
		else
		{
			Destroy(SoloCharacterPopup.popup);
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Advances the hint and ignores taps on it for one second; at step 2 the hint moves over the
	/// HP button, the only button re-enabled.
	/// </summary>
	public void OnTuto()
	{
		tutoCount++;
		t_text.text = Localization.Get("leveltuto" + tutoCount);
		sp_tuto.collider.enabled = false;
		sp_touch.SetActive(false);
		Invoke("TutoTouchEnable", 1f);
		if (tutoCount == 2)
		{
			sp_touch.transform.localPosition = new Vector3(131, 160, 0);
			buttons[2].GetComponent<UIButton>().enabled = true;
		}
	}

	private void TutoTouchEnable()
	{
		sp_touch.SetActive(true);
		// At step 2 the overlay stays without its collider, leaving only the HP button enabled.
		if (tutoCount != 2)
		{
			sp_tuto.collider.enabled = true;
		}
	}
}
