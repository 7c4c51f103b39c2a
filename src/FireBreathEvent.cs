using UnityEngine;
using System.Collections;
using PathologicalGames;

/// <summary>
/// The raid dragon's fire breath, added to the RaidData object when the raid starts. Every so
/// often the dragon draws breath: normal pieces stop coming and fire pieces (FireBreath, to hit)
/// and X pieces (FireBreathX, to leave) appear. Putting out every fire piece in time leaves the
/// dragon defenseless for a fever of two seconds; hitting an X piece or running out of time makes
/// it breathe fire (its Combo animation), and the Combo's END event brings it back (ComeBack).
/// The settings come from the RaidData prefab.
/// </summary>
public class FireBreathEvent : MonoBehaviour {

    /// <summary>
    /// A breath is in progress (from the fire pieces until the fever or the fire is over).
    /// </summary>
    public static bool Ing = false;
    /// <summary>
    /// The dragon is defenseless: every tap attacks, even in auto mode.
    /// </summary>
    public static bool FeverTime = false;

    // The fire pieces are on the lane and the clock runs.
    private bool breathing = false;
    private float time;
    private GameObject warning;

    /// <summary>
    /// Starts the breath cycle over: the first breath comes after the raid's interval.
    /// </summary>
    public void Init() {
        AllStop();
        TextDelete();
        Invoke("BreathStart", Setting().breathInterval[Raid()]);
    }

    void BreathStart() {
        // Waits while the game takes no input (a skill animation, the hero's turn ending).
        if (!GameManager.touchEnable) {
            Invoke("BreathStart", 1f);
            return;
        }

        Ing = true;
        breathing = true;
        time = Setting().breathTime[Raid()];

        KeyBoardManager.totalFireBreathCount = 0;
        KeyBoardManager.totalFireBreathXCount = 0;
        for (int i = 0; i < Setting().breathCount[Raid()]; i++) {
            KeyBoardManager.totalFireBreathCount++;
            Spawn(KeyBoardManager.Type.FireBreath, KeyBoardManager.totalFireBreathCount);
        }
        for (int i = 0; i < Setting().breathXCount[Raid()]; i++) {
            KeyBoardManager.totalFireBreathXCount++;
            Spawn(KeyBoardManager.Type.FireBreathX, KeyBoardManager.totalFireBreathXCount);
        }

        // The warning with the seconds left, if the label prefab is there.
        GameObject prefab = Resources.Load<GameObject>("Effects/_eff/CharN/UI_FireBreath");
        if (prefab) {
            warning = NGUITools.AddChild(GameManager.instance.ui_hudtext, prefab);
        }
    }

    /// <summary>
    /// GameManager.KeyBoardSpawnInit refuses to spawn while Ing, so the fire pieces come straight
    /// from the pool as GameManager.KeyBoardSpawn does.
    /// </summary>
    void Spawn(KeyBoardManager.Type type, int sameCount) {
        Transform keyBoard = PoolManager.Pools[GameManager.PoolName].Spawn("KeyBoard");
        keyBoard.parent = GameManager.instance.keyBoards;
        keyBoard.GetComponent<KeyBoardControl>().Init(type, sameCount);
    }

    void Update() {
        if (!breathing) {
            return;
        }
        // GameManager.OnAttack counts the fire pieces down as they are hit.
        if (KeyBoardManager.totalFireBreathCount == 0) {
            Fever();
            return;
        }
        time -= Time.deltaTime;
        if (time <= 0) {
            Fail();
            return;
        }
        if (warning) {
            warning.GetComponentInChildren<UILabel>().text = Localization.Get("firebreathinfo").Replace("##", ((int)time + 1).ToString());
        }
    }

    /// <summary>
    /// Every fire piece was put out: the dragon is defenseless for two seconds (the bar of
    /// DragonDefenselessControl). The first time, the defenseless tutorial shows how, and its
    /// countdown calls Success.
    /// </summary>
    void Fever() {
        breathing = false;
        ClearKeyBoards();
        TextDelete();
        FeverTime = true;

        if (!UserData.BreathTuto) {
            Common.PopupCreate("Popup_DefenselessTuto");
        } else {
            StartCoroutine(FeverEnd(Common.PopupCreate("Popup_Defenseless")));
        }
    }

    /// <summary>
    /// The defenseless bar turns input off and destroys itself when its two seconds are over; the
    /// fever ends the frame after.
    /// </summary>
    IEnumerator FeverEnd(GameObject defenseless) {
        while (defenseless) {
            yield return null;
        }
        Success();
    }

    /// <summary>
    /// The fever (or the defenseless tutorial) is over: back to the normal fight.
    /// </summary>
    public void Success() {
        if (!FeverTime) {
            return;
        }
        End();
    }

    /// <summary>
    /// A FireBreathX piece was hit: the dragon breathes fire at once.
    /// </summary>
    public void XFail() {
        if (breathing) {
            Fail();
        }
    }

    void Fail() {
        breathing = false;
        ClearKeyBoards();
        TextDelete();
        // No taps while the fire comes: an attack would end the dragon's Combo.
        GameManager.touchEnable = false;
        GameManager.instance.monster.Breath();
    }

    /// <summary>
    /// The dragon's Combo (the fire breath) is over: the breath ends and the next one is due.
    /// </summary>
    public void ComeBack() {
        if (!Ing) {
            return;
        }
        End();
    }

    void End() {
        Ing = false;
        FeverTime = false;
        breathing = false;
        GameManager.touchEnable = true;
        Invoke("BreathStart", Setting().breathInterval[Raid()]);
    }

    /// <summary>
    /// Stops the cycle: no breath is due or running.
    /// </summary>
    public void AllStop() {
        StopAllCoroutines();
        CancelInvoke("BreathStart");
        Ing = false;
        FeverTime = false;
        breathing = false;
    }

    /// <summary>
    /// Removes the breath warning from the screen.
    /// </summary>
    public void TextDelete() {
        if (warning) {
            Destroy(warning);
        }
        warning = null;
    }

    /// <summary>
    /// Takes the fire and X pieces still on the lane away. The piece being hit right now (hp
    /// already spent) is left to GameManager.OnAttack.
    /// </summary>
    void ClearKeyBoards() {
        foreach (GameObject keyBoard in GameObject.FindGameObjectsWithTag("KeyBoard")) {
            KeyBoardControl control = keyBoard.GetComponent<KeyBoardControl>();
            if ((control.type == KeyBoardManager.Type.FireBreath || control.type == KeyBoardManager.Type.FireBreathX) && control.hp > 0) {
                KeyBoardManager.keyBoards.Remove(keyBoard);
                control.Disapeear(false);
            }
        }
        KeyBoardManager.totalFireBreathCount = 0;
        KeyBoardManager.totalFireBreathXCount = 0;
    }

    RaidData Setting() {
        return GetComponent<RaidData>();
    }

    int Raid() {
        return RaidMapControl.SelectRaid - 1;
    }
}
