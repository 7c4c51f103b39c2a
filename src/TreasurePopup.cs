/*
 * Shows what a treasure gave, an equipment item, power stones or a dragon piece, chosen by the
 * type string. OnBack closes the popup after Despawn moves the game on: raids and early chapters
 * continue with Talk, boss stages end the game or open the chapter-clear popup, and other stages
 * resume CharacterRun. Outside raids, the effect and treasure passed to Init are then released,
 * the treasure back to the Effect pool.
 */
using UnityEngine;

public class TreasurePopup : MonoBehaviour {

	public UILabel t_head;
	public UILabel t_info;
	public UILabel t_name;

	private GameObject treasure;
	private GameObject effect;
	private string currentChapter;

	public void Init(GameObject treasure, GameObject effect, int item, int currentChapter, string type = "equipitem", int amount = 0)
	{
		// Kept encrypted and decoded in Despawn; string.Empty plus the int gives its text, so 12
		// becomes "12".
		this.currentChapter = Lock.Encrypt(string.Empty + currentChapter);
		this.treasure = treasure;
		this.effect = effect;
		// An unknown type leaves all three labels as they were.
		if (type == "equipitem")
		{
			t_head.text = Localization.Get("equipitemheader");
			t_head.text = t_head.text.Replace("##", Localization.Get("equipitem" + item));
			t_info.text = Localization.Get("equipiteminfo" + item);
			t_info.text = t_info.text.Replace("##", MonsterData.DropItem[item][3]);
			t_name.text = Localization.Get("equipiteminfo");
		}
		else if (type == "powerstone")
		{
			t_head.text = Localization.Get("equipitemheader");
			t_head.text = t_head.text.Replace("##", Localization.Get("powerstonename0") + " +" + amount);
			t_info.text = Localization.Get("equipiteminfo0");
			t_info.text = t_info.text.Replace("##", amount.ToString());
			t_name.text = Localization.Get("powerstoneinfo");
		}
        else if (type == "dragonpiece")
        {
            // Same 30 or 180 goal as RaidPopup, kept as an int here.
            int goal;
            if (!UserData.EnctoDecBool(UserData.charInfo[16].own))
            {
                t_name.text = Localization.Get("raininfo1");
                goal = 30;
            }
            else
            {
                goal = 180;
                if (!UserData.LegendSword)
                {
                    t_name.text = Localization.Get("raininfo2");
                }
                else
                {
                    t_name.text = Localization.Get("raininfo3");
                }
            }
            t_head.text = Localization.Get("equipitemheader");
            t_head.text = t_head.text.Replace("##", Localization.Get("dragonpiece"));
            t_info.text = UserData.RaidDragonPiece + " / " + goal;
        }
	}

	public void OnBack()
	{
		Despawn();
		Destroy(this.gameObject);
	}

	private void Despawn()
	{
		// Raids return straight after Talk, so the effect stays active and the treasure is neither
		// cleared nor despawned here.
		if (RaidData.RaidBattle)
		{
			GameManager.gameResultSystem.Talk();
			return;
		}
		int chapter = UserData.EncToDecInt(currentChapter);
		GameManager.gameResultSystem.treasure = null;
		// Chapters below 11 always go to Talk; from 11 on, the stage type decides.
		if (chapter < 11) GameManager.gameResultSystem.Talk();
		else if (MonsterData.stageType == MonsterData.StageType.Boss)
		{
			if (MonsterData.Type == GameResultSystem.JinBossType && !UserData.BossClear)
			{
				GameManager.gameResultSystem.GameEnding();
			}
			else if (MonsterData.Type == GameResultSystem.AbyssBossType)
			{
				GameManager.gameResultSystem.GameEnding();
			}
			else
			{
				Common.PopupCreate("Popup_ChapterClear");
			}
		}
		else GameManager.gameResultSystem.StartCoroutine("CharacterRun");
		// Tweens on the effect are killed before it is hidden, and the treasure's rigidbody is
		// made non-kinematic before it goes back to the pool.
		DG.Tweening.DOTween.Kill(effect);
		effect.gameObject.SetActive(false);
		treasure.rigidbody2D.isKinematic = false;
		PathologicalGames.PoolManager.Pools["Effect"].Despawn(treasure.transform);
	}
}
