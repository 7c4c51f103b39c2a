/*
 * Runs the in-game tutorial as a step machine keyed on tutoCount. OnClick acts on the current
 * step, and the Tuto_ methods show the touch hint, pause animations, set the text and in most
 * cases move tutoCount on. The static tuto flag is true from Start until the last step destroys
 * this object. Clicks are ignored while touchOn is false, and each accepted click re-arms input
 * one second later.
 */
using UnityEngine;
using DG.Tweening;
using Spine;

public class TutoControl : MonoBehaviour {
	
	public GameObject BackGround;
	
	public UILabel t_text;
	public int tutoCount;
	public bool touchOn;
	
	public Transform keyboard_1;
	public Transform keyboard_2;
	public Transform keyboard_3;
	public Transform keyboard_4;
	public GameObject sp_touch;
	Vector3 touch_pos;
	
	/// <summary>
	/// Each tween reads these fixed values, not the current scale, so every key hint shrinks from
	/// (0.2, 1, 1) to (0, 3, 1) no matter what earlier tweens did.
	/// </summary>
	Vector3 tweenstartscale = new Vector3(0.2f, 1f, 1f);
	Vector3 tweenendscale = new Vector3(0f, 3f, 1f);
	
	public static bool tuto = false;
	
	UISprite ssp_gage;
	UIButton bt_skill;
	UILabel t_combo;

	// Use this for initialization
	void Start() {
		
		tuto = true;
		sp_touch.SetActive(false);
		keyboard_1.gameObject.SetActive(false);
		keyboard_2.gameObject.SetActive(false);
		keyboard_3.gameObject.SetActive(false);
		GameManager.instance.bar.gameObject.SetActive(false);
		
		t_text.text = Localization.Get("gametutostart");
		
		bt_skill = GameManager.instance.bt_skill.GetComponent<UIButton>();
		ssp_gage = Common.Find(bt_skill.gameObject, "SP_Gage").GetComponent<UISprite>();
		t_combo = Common.Find(bt_skill.gameObject, "T_Combo").GetComponent<UILabel>();
		
		bt_skill.enabled = false;
		ssp_gage.fillAmount = 0;
		t_combo.text = "0 Combo";
		
		// The hand hint sits just below the attack button; Tuto_4 moves it below the skill button
		// for one step.
		touch_pos = GameManager.instance.bt_attack.transform.position + new Vector3(0, -0.045f, 0);
		sp_touch.transform.position = touch_pos;
		
		Invoke("TutoStart", 1f);
	}
	void TutoStart() {
		sp_touch.SetActive(true);
		touchOn = true;
	}
	public void OnClick() {
		if (touchOn) {
			touchOn = false;
			// Re-arming after a delay debounces rapid taps.
			Invoke("TutoStart", 1f);
			// Steps 1 and 2 are only reached after Tuto_0 or Tuto_1 pause GameTuto and increment
			// tutoCount; until then, each click replays step 0.
			if (tutoCount == 0) {

				animation.Play("GameTuto");
				keyboard_1.gameObject.SetActive(true);
				keyboard_2.gameObject.SetActive(true);
			} else if (tutoCount == 1) {
				DOTween.To(() => tweenstartscale, value => keyboard_1.localScale = value, tweenendscale, 0.5f).SetEase(Ease.Linear).OnComplete(() => {
					keyboard_1.gameObject.SetActive(false);
				}).Play();
				animation["GameTuto"].speed = 1f;
				GameManager.Action(KeyBoardManager.Type.Normal);
			} else if (tutoCount == 2) {
				
				animation["GameTuto"].speed = 1f;
				DOTween.To(() => tweenstartscale, value => keyboard_2.localScale = value, tweenendscale, 0.5f).SetEase(Ease.Linear).OnComplete(() => {
					keyboard_2.gameObject.SetActive(false);
				}).Play();
				
				keyboard_3.gameObject.SetActive(true);
				animation.Play("GameTuto1");
				GameManager.Action(KeyBoardManager.Type.Good);
				
				t_text.text = Localization.Get("gametuto1");
				
			} else if (tutoCount == 3) {
					DOTween.To(() => tweenstartscale, value => keyboard_3.transform.localScale = value, tweenendscale, 0.5f).SetEase(Ease.Linear).OnComplete(() => {
					keyboard_3.gameObject.SetActive(false);
					
				}).Play();
				
				// This step moves itself to 4 before calling Tuto_3, which shows the gametuto2
				// text only when the count is 4.
				tutoCount++;
				Tuto_3();
				
				animation.Stop();
				
				GameManager.instance.DefEvasion(0, "Defense", "Shield");
			} else if (tutoCount == 4 || tutoCount == 5) {
				if (tutoCount == 4) {
					GameManager.instance.monster.Attack(false, false);
				}
				if (tutoCount == 5) {
					
					// Routes the skill's spine events to TutoEvent until Tuto_5 swaps them back;
					// removing first keeps only one handler attached.
					GameManager.instance.character.spine.state.Event -= GameManager.instance.character.Event;
					GameManager.instance.character.spine.state.Event += GameManager.instance.character.TutoEvent;
					
					GameManager.instance.character.Skill1();
					// Queues the looping Wait animation on track 0 after the skill animation.
					GameManager.instance.character.spine.state.AddAnimation(0, "Wait", true, 0f);
				}
				tutoCount++;
				Tuto_4();
			} else if (tutoCount == 6) {
				
				tutoCount++;
				Tuto_5();
			} else if (tutoCount == 7) {
				
				GameManager.instance.character.HpMax();

				GameManager.instance.bar.gameObject.SetActive(true);

				// The last step restores HP and the bar, creates a monster, clears tuto and
				// destroys the tutorial, so no later click reaches it.
				MonsterData.MonsterCreate(false);
				GameManager.instance.Talk(-10);
				
				tuto = false;
				Destroy(this.gameObject);
			}
		}
	}

	public void Tuto_0 () {
		sp_touch.SetActive(true);
		sp_touch.transform.position = touch_pos;
		tutoCount++;
		animation["GameTuto"].speed = 0f;
		
		t_text.text = Localization.Get("gametuto0");

		BackGround.SetActive(true);
	}
	/// <summary>
	/// Identical to Tuto_0.
	/// </summary>
	public void Tuto_1 () {
		sp_touch.SetActive(true);
		sp_touch.transform.position = touch_pos;
		tutoCount++;
		animation["GameTuto"].speed = 0f;
		
		t_text.text = Localization.Get("gametuto0");
		
		BackGround.SetActive(true);
	}
	
	/// <summary>
	/// Clears keyboard_3 and triggers the defense without touching tutoCount, so the step machine
	/// stays where it was.
	/// </summary>
	public void NagativeClick() {
		
		sp_touch.SetActive(true);
		sp_touch.transform.position = touch_pos;
		DOTween.To(() => tweenstartscale, value => keyboard_3.transform.localScale = value, tweenendscale, 0.5f).SetEase(Ease.Linear).OnComplete(() => {
			keyboard_3.gameObject.SetActive(false);
		}).Play();
		GameManager.instance.DefEvasion(0, "Defense", "Shield");
	}
	
	public void Tuto_2 () {
		
		sp_touch.SetActive(true);
		sp_touch.transform.position = touch_pos;
		tutoCount++;
		animation["GameTuto1"].speed = 0f;
		
		BackGround.SetActive(true);
	}
	public void Tuto_3 () {
		
		sp_touch.SetActive(true);
		sp_touch.transform.position = touch_pos;
		
		if (tutoCount == 4) {
			t_text.text = Localization.Get("gametuto2");
		}
		
		BackGround.SetActive(true);
	}
	/// <summary>
	/// With count 5 it arms the skill button with a full gauge and 5 combo; with count 6 it only
	/// changes the text.
	/// </summary>
	public void Tuto_4 () {

		if (tutoCount == 5) {
			sp_touch.SetActive(true);
			sp_touch.transform.position = GameManager.instance.bt_skill.transform.position + new Vector3(0, -0.045f, 0);
			
			t_text.text = Localization.Get("gametuto3");
			
			bt_skill.enabled = true;
			ssp_gage.fillAmount = 1;
			t_combo.text = "5 Combo";
			
		} else if (tutoCount == 6) {
			t_text.text = Localization.Get("gametuto4");
		}

		BackGround.SetActive(true);
	}
	/// <summary>
	/// Resets the skill button to its starting state and restores the normal spine event handler.
	/// </summary>
	public void Tuto_5 () {
		if (tutoCount == 7) {
			
			sp_touch.SetActive(true);
			sp_touch.transform.position = touch_pos;
			
			bt_skill.enabled = false;
			ssp_gage.fillAmount = 0f;
			t_combo.text = "0 Combo";
			
			t_text.text = Localization.Get("gametuto5");
			
			GameManager.instance.character.spine.state.Event -= GameManager.instance.character.TutoEvent;
			GameManager.instance.character.spine.state.Event += GameManager.instance.character.Event;
		}
		BackGround.SetActive(true);
	}
	

}
