// Stand-in for the Android Native Google Play services (Stan's Assets): always signed out; scores are only remembered.
using System.Collections.Generic;
using UnityEngine;

public enum GPConnectionState {
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection> {
    public static readonly List<string> Calls = new List<string>();

    /// <summary>
    /// Fixed at disconnected in this stub, while the plug-in's state follows the sign-in started by
    /// connect.
    /// </summary>
    public static GPConnectionState state { get { return GPConnectionState.STATE_DISCONNECTED; } }

    public void connect() {
        Calls.Add("connect");
        Debug.Log("[GooglePlay] sign-in unavailable: staying disconnected");
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager> {
    public static readonly List<string> Calls = new List<string>();

    public void SubmitScoreById(string leaderboardId, long score) {
        Calls.Add("SubmitScoreById(" + leaderboardId + "," + score + ")");
    }
}
