// Stand-in for the game's cloud save service (Google Play saved games): not signed in, so nothing is saved or loaded.
using System.Collections.Generic;
using UnityEngine;

public class CloudManager {
    public static readonly List<string> Calls = new List<string>();

    private static readonly CloudManager instance = new CloudManager();
    public static CloudManager Instance { get { return instance; } }

    public void Save() {
        Calls.Add("Save: not signed in");
        Debug.Log("[Cloud] save failed: not signed in");
    }

    public void Load() {
        Calls.Add("Load: not signed in");
        Debug.Log("[Cloud] load failed: not signed in");
    }
}
