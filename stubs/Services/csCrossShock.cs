// Stand-in for the csCrossShock cross-promotion ("free" offers) service: not initialised, the list is never shown.
using System.Collections.Generic;
using UnityEngine;

public class csCrossShock {
    public static readonly List<string> Calls = new List<string>();

    public static bool Init = false;
    public static csCrossShock instance = new csCrossShock();

    public void Get_GetList() {
        Calls.Add("Get_GetList");
        Debug.Log("[CrossShock] cross promotion unavailable");
    }
}
