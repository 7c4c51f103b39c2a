using UnityEngine;

/// <summary>
/// The black hole that swallows the hero at the end of the Jin boss's not-fight talk (Resources/BlackHole,
/// made by GameManager.BlackHoleAnimation). The end event of its clip hands on to the hero's
/// BlackHoleComplete, which returns to Main.
/// </summary>
public class BlackHole : MonoBehaviour {

    void Swallowed() {
        GameManager.instance.character.SendMessage("BlackHoleComplete");
    }
}
