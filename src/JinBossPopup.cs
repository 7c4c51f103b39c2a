using UnityEngine;

/// <summary>
/// Asks, once all artifacts are found, whether to fight the Jin boss at an abyss chapter's first
/// stage (Popup_JinBoss). MonsterData.StageSetting sets up the Jin boss stage unless Fight is
/// NotFight.
/// </summary>
public class JinBossPopup : MonoBehaviour {

	public enum Status {
		NotFight,
		Fight,
	}

	public static Status Fight = Status.Fight;

	public void OnFight() {
		Fight = Status.Fight;
		StartChapter(GameEnum.Talk.JinBossFight);
	}

	public void OnNotFight() {
		// The chapter is set up again without the Jin boss and played as usual. The question comes
		// back at the next chapter.
		Fight = Status.NotFight;
		MonsterData.StageSetting();
		Fight = Status.Fight;
		StartChapter(GameEnum.Talk.Start);
	}

	void StartChapter(GameEnum.Talk talk) {
		// As at a chapter start: the chapter title, then the talk: the Jin boss's, whose end starts
		// the fight, or the start talk, whose end creates the chapter's monster.
		GameManager.instance.talkSituation = talk;
		GameManager.instance.StartCoroutine("ChapterAnimation");
		Destroy(gameObject);
	}
}
