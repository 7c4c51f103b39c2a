/*
 * Keeps a list of keyboard objects currently overlapping this trigger, excluding its own parent
 * and duplicates.
 */
using UnityEngine;
using System.Collections.Generic;

public class HoleRangeControl : MonoBehaviour {
    public List<GameObject> KeyBoard
    {
        get { return keyBoard; }
    }
    List<GameObject> keyBoard = new List<GameObject>();

    void OnTriggerEnter2D(Collider2D col)
    {
        // Contains matches both the "KeyBoard" and "NagativeKeyBoard" tags.
        if (col.gameObject.tag.Contains("KeyBoard") && !keyBoard.Contains(col.gameObject) && col.gameObject != transform.parent.gameObject)
        {

            keyBoard.Add(col.gameObject);
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
        if (col.gameObject.tag.Contains("KeyBoard") && keyBoard.Contains(col.gameObject) && col.gameObject != transform.parent.gameObject)
        {

            keyBoard.Remove(col.gameObject);
        }
    }
}
