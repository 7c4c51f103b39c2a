// Stand-in for the game's Facebook posting manager (Facebook SDK): sign-in is unavailable, rewards are never given.
using System.Collections.Generic;
using UnityEngine;

public class FaceBookManager : MonoBehaviour {
    public static readonly List<string> Calls = new List<string>();

    // The reward a post would give, encrypted as the game stores values: hero 1 or, if owned, 1000 gold.
    public static string RewardChar = Lock.Encrypt("1");
    public static string RewardGold = Lock.Encrypt("1000");

    public void FBLogin() {
        Calls.Add("FBLogin");
        Debug.Log("[Facebook] sign-in unavailable");
    }
}
