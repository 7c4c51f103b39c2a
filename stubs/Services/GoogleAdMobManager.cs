// Stand-in for the game's AdMob wrapper (Google AdMob): no ad is available, nothing is shown.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAdMobManager {
    public static readonly List<string> Calls = new List<string>();

    private static readonly GoogleAdMobManager instance = new GoogleAdMobManager();
    public static GoogleAdMobManager Instance { get { return instance; } }

    public void Show(GameObject caller) {
        Calls.Add("Show(" + (caller == null ? "null" : caller.name) + ")");
        Debug.Log("[AdMob] no ad available");
    }
}
