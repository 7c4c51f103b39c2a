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
		StartChapter();
	}

	public void OnNotFight() {
		// The chapter is set up again without the Jin boss and played as usual. The question comes
		// back at the next chapter.
		Fight = Status.NotFight;
		MonsterData.StageSetting();
		Fight = Status.Fight;
		StartChapter();
	}

	void StartChapter() {
		// As at a chapter start: the chapter title, then the start talk, whose end creates the
		// monster (and for the Jin boss leads on to its talk).
		GameManager.instance.talkSituation = GameEnum.Talk.Start;
		GameManager.instance.StartCoroutine("ChapterAnimation");
		Destroy(gameObject);
	}
}
