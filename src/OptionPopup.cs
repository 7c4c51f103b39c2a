/*
 * Options popup that pauses the game by setting Time.timeScale to 0 on open; OnQuit, OnResume and
 * OnClose set it back to 1. In the Main scene it syncs the language flags and the BGM/SFX toggles
 * with UserData. Sound toggles save at once. A language change first asks for confirmation in an
 * Android dialog; Yes saves the language and loads the Intro scene. Cloud save/load, purchase
 * restore, tutorial and free buttons pass on to other managers.
 */
using System;
using UnityEngine;

public class OptionPopup : MonoBehaviour
{
	public static GameObject popup;

	public UIToggle[] tg_national_flag;

	public UIToggle tg_bgm;

	public UIToggle tg_sfx;

	public GameObject bt_tutorial;

	public GameObject bt_restore;

	public GameObject bt_save;

	public GameObject bt_load;

	public GameObject bt_free;

	/// <summary>
	/// Flag that was on when the popup opened, restored if a language change is declined. It stays
	/// null when no flag was on.
	/// </summary>
	private UIToggle agoFlag;

	/// <summary>
	/// Pending choice, held from LanguageChange until the dialog answers.
	/// </summary>
	private SystemLanguage language;

	private void Start()
	{
		SoundManager.StopSFX();
		OptionPopup.popup = base.gameObject;
		if (Application.loadedLevelName == "Main")
		{
			this.bt_free.SetActive(csCrossShock.Init);
			this.bt_free.SetActive(false);
			// Swaps where flags 0 and 2 appear on screen; their indices, and so their languages,
			// stay the same.
			Vector3 localPosition = this.tg_national_flag[0].transform.localPosition;
			this.tg_national_flag[0].transform.localPosition = this.tg_national_flag[2].transform.localPosition;
			this.tg_national_flag[2].transform.localPosition = localPosition;
			this.tg_national_flag[3].GetComponent<UIButton>().isEnabled = false;
			// A language outside these four leaves every flag off.
			if (UserData.Language == SystemLanguage.Korean)
			{
				this.tg_national_flag[0].value = true;
			}
			else if (UserData.Language == SystemLanguage.English)
			{
				this.tg_national_flag[1].value = true;
			}
			else if (UserData.Language == SystemLanguage.Japanese)
			{
				this.tg_national_flag[2].value = true;
			}
			else if (UserData.Language == SystemLanguage.Chinese)
			{
				this.tg_national_flag[3].value = true;
			}
			// If several flags are on, the last one wins.
			for (int i = 0; i < this.tg_national_flag.Length; i++)
			{
				if (this.tg_national_flag[i].value)
				{
					this.agoFlag = this.tg_national_flag[i];
				}
			}
			this.tg_bgm.value = UserData.BGM;
			this.tg_sfx.value = UserData.SFX;
		}
		// The pause applies in every scene, not just Main.
		Time.timeScale = 0f;
	}

	public void Save()
	{
		CloudManager.Instance.Save();
	}

	public void Load()
	{
		CloudManager.Instance.Load();
	}

	public void OnFree()
	{
		csCrossShock.instance.Get_GetList();
	}

	public void OnBGM(GameObject bt)
	{
		UserData.BGM = bt.GetComponent<UIToggle>().value;
		UserData.MusicSave();
	}

	public void OnSFX(GameObject bt)
	{
		UserData.SFX = bt.GetComponent<UIToggle>().value;
		UserData.MusicSave();
	}

	public void OnQuit()
	{
		Time.timeScale = 1f;
		Application.LoadLevel("Main");
	}

	public void OnResume()
	{
		Time.timeScale = 1f;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void OnClose()
	{
		Time.timeScale = 1f;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void Restore()
	{
		MainManager.loadingPopup = Common.PopupCreate("Popup_Loading");
		ShopManager.Instance.Restore();
	}

	public void OnTutorial()
	{
		Common.PopupCreate("Popup_OptionTuto");
	}

	public void LanguageChange(GameObject control)
	{
		if (control.name == "TG_Korea")
		{
			this.language = SystemLanguage.Korean;
		}
		else if (control.name == "TG_Japan")
		{
			this.language = SystemLanguage.Japanese;
		}
		else if (control.name == "TG_China")
		{
			this.language = SystemLanguage.Chinese;
		}
		else
		{
			// Any other toggle name, including the English one, means English.
			this.language = SystemLanguage.English;
		}
		// Picking the current language does nothing and shows no dialog.
		if (this.language == UserData.Language)
		{
			return;
		}
		AndroidDialog androidDialog = AndroidDialog.Create(Localization.Get("languagechange"), Localization.Get("languagechangewarning"), "Yes", "No");
		// Only the AndroidDialogResult overload of onDialogClose is subscribed here.
		androidDialog.OnComplete += new Action<AndroidDialogResult>(this.onDialogClose);
	}

	private void onDialogClose(IOSDialogResult result)
	{
		switch (result)
		{
		case IOSDialogResult.YES:
			UserData.LanguageSave(this.language);
			Application.LoadLevel("Intro");
			break;
		case IOSDialogResult.NO:
		{
			// The change was declined. All flags are cleared and the one on at open (none for a
			// language without a flag) is switched back on.
			for (int i = 0; i < this.tg_national_flag.Length; i++)
			{
				this.tg_national_flag[i].value = false;
			}
			if (this.agoFlag != null) this.agoFlag.value = true;
			break;
		}
		}
	}

	private void onDialogClose(AndroidDialogResult result)
	{
		switch (result)
		{
		case AndroidDialogResult.YES:
			UserData.LanguageSave(this.language);
			Application.LoadLevel("Intro");
			break;
		// Same restore as the IOSDialogResult handler: clear all flags, then turn agoFlag back on.
		case AndroidDialogResult.NO:
		{
			for (int i = 0; i < this.tg_national_flag.Length; i++)
			{
				this.tg_national_flag[i].value = false;
			}
			if (this.agoFlag != null) this.agoFlag.value = true;
			break;
		}
		}
	}
}
