using UnityEngine;

/// <summary>
/// Developer switch on the GameManager object, normally disabled. When enabled the Game scene starts
/// straight away with the hero, chapter, stage and monster level set here: no tutorial popup, no
/// boss talks, no stage bar.
/// </summary>
public class TestMode : MonoBehaviour {

	public int character = 0;
	public int chapter = 1;
	public int stage = 1;
	public int monsterLevel = 1;

	// Called in GameManager.Awake once the hero table is loaded.
	public void Init() {
		// Started without the Intro scene: load the saved data as Intro does.
		if (UserData.charInfo[0] == null)
			UserData.Load();

		// Set for this run only, the saved choice is left as it is.
		UserData.selectCharacter = Lock.Encrypt(character.ToString());
		GameManager.SelectChapter = chapter;
		GetComponent<GameManager>().Stage = stage;
	}

	// Called in MonsterData.StageSetting, which then reads MonsterData.Level.
	public void MonsterInit() {
		MonsterData.Level = Lock.Encrypt((monsterLevel < 1 ? 1 : monsterLevel).ToString());
	}
}
