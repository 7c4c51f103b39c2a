// Stand-in for the Vungle ad SDK and the game's VungleADSManager wrapper: no ad is ever available.
using System.Collections.Generic;
using UnityEngine;

public static class Vungle {
    public static bool isAdvertAvailable() {
        return false;
    }
}

public static class VungleADSManager {
    public static readonly List<string> Calls = new List<string>();

    // Set by GoldPopup so a finished ad would grant gold; no ad plays here.
    public static bool reward;

    public static void PlayAds(GameObject caller) {
        NoAd("PlayAds(" + Name(caller) + ")");
    }

    public static void PlayAds(bool arg1, GameObject caller) {
        NoAd("PlayAds(" + arg1 + "," + Name(caller) + ")");
    }

    private static void NoAd(string call) {
        Calls.Add(call);
        Debug.Log("[Vungle] no ad available");
    }

    private static string Name(GameObject go) {
        return go == null ? "null" : go.name;
    }
}
