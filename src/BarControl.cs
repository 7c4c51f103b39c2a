using UnityEngine;

/// <summary>
/// The attack bar: it sweeps the lane between KeyBoardManager.leftPos and rightPos and keeps the
/// pieces under its trigger in KeyBoardManager.keyBoards, the list GameManager.OnAttack hits. In
/// auto mode it attacks for the player whenever the piece a tap would hit is a good one.
/// </summary>
public class BarControl : MonoBehaviour {

    // 1 while moving right, -1 while moving left.
    private float direction = 1f;

    /// <summary>
    /// Back to the start of the lane, moving right.
    /// </summary>
    public void Reset() {
        transform.position = KeyBoardManager.leftPos;
        direction = 1f;
    }

    void Update() {
        // The bar stands still while the game takes no input (talks, skills, stage changes).
        if (!GameManager.touchEnable) {
            return;
        }

        // speed rises with the combo and slow drops to 0.5 under a Slow piece.
        Vector3 pos = transform.position;
        pos.x += direction * GameManager.speed * GameManager.slow * Time.deltaTime;
        if (pos.x >= KeyBoardManager.rightPos.x) {
            pos.x = KeyBoardManager.rightPos.x;
            direction = -1f;
        } else if (pos.x <= KeyBoardManager.leftPos.x) {
            pos.x = KeyBoardManager.leftPos.x;
            direction = 1f;
        }
        transform.position = pos;

        // OnAttackButton refuses taps in auto mode, so the bar calls OnAttack itself.
        if (UserData.Auto && GoodKeyBoardUnder()) {
            GameManager.instance.OnAttack();
        }
    }

    /// <summary>
    /// OnAttack hits the piece with the highest type first, and every harmful type ranks above the
    /// good ones; so a tap lands on a good piece (Normal, Good or a fire breath piece to put out)
    /// exactly when the highest type under the bar is one of those.
    /// </summary>
    bool GoodKeyBoardUnder() {
        if (KeyBoardManager.keyBoards.Count == 0) {
            return false;
        }
        KeyBoardManager.Type top = KeyBoardManager.Type.Normal;
        foreach (GameObject keyBoard in KeyBoardManager.keyBoards) {
            KeyBoardManager.Type type = keyBoard.GetComponent<KeyBoardControl>().type;
            if (type > top) {
                top = type;
            }
        }
        return top == KeyBoardManager.Type.Normal || top == KeyBoardManager.Type.Good || top == KeyBoardManager.Type.FireBreath;
    }

    // A piece that leaves (hit, blown up, or at the lane's end) shrinks where it is for a while: while
    // it does, it is no longer under the bar.
    void LateUpdate() {
        KeyBoardManager.keyBoards.RemoveAll(keyBoard => !Alive(keyBoard.GetComponent<KeyBoardControl>()));
    }

    void OnTriggerEnter2D(Collider2D col) {
        GameObject keyBoard = col.gameObject;
        if (keyBoard.tag != "KeyBoard" && keyBoard.tag != "NagativeKeyBoard") {
            return;
        }
        if (KeyBoardManager.keyBoards.Contains(keyBoard) || !Alive(keyBoard.GetComponent<KeyBoardControl>())) {
            return;
        }
        KeyBoardManager.keyBoards.Add(keyBoard);
    }

    void OnTriggerExit2D(Collider2D col) {
        KeyBoardManager.keyBoards.Remove(col.gameObject);
    }

    /// <summary>
    /// A piece that was hit or blown up is moved onto the bar by Disapeear while it shrinks away
    /// (its hp is spent, or Disapeear has raised its sorting order to 49): it must not be taken
    /// again.
    /// </summary>
    bool Alive(KeyBoardControl keyBoard) {
        return keyBoard && keyBoard.hp > 0 && keyBoard.GetComponent<tk2dSprite>().SortingOrder != 49;
    }
}
