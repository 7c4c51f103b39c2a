// Stand-in for Google Analytics for Unity (v3): a component that only remembers session calls.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour {
    public static readonly List<string> Calls = new List<string>();

    public void StartSession() {
        Calls.Add("StartSession");
    }

    public void StopSession() {
        Calls.Add("StopSession");
    }
}
