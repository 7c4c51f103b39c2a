// Stand-in for the game's Unity Ads wrapper (Unity Ads): no ad is available, nothing is shown.
using System.Collections.Generic;
using UnityEngine;

public static class UnityAdsManager {
    public static readonly List<string> Calls = new List<string>();

    public static void Show(GameObject caller) {
        Calls.Add("Show(" + (caller == null ? "null" : caller.name) + ")");
        Debug.Log("[UnityAds] no ad available");
    }
}
