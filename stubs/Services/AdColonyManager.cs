// Stand-in for the game's AdColony wrapper (AdColony): a scene component that never has a video to play.
using System.Collections.Generic;
using UnityEngine;

public class AdColonyManager : MonoBehaviour {
    public static readonly List<string> Calls = new List<string>();

    // Which flow an ad belongs to: "ChapterClear", "GameOver" or empty.
    public static string situation = string.Empty;

    public void PlayAVideo(GameObject caller) {
        Calls.Add("PlayAVideo(" + (caller == null ? "null" : caller.name) + "," + situation + ")");
        Debug.Log("[AdColony] no video available");
    }
}
