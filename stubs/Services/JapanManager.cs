// Stand-in for the game's Japanese-market tracking service: tracking events are only remembered.
using System.Collections.Generic;

public class JapanManager {
    public static readonly List<string> Calls = new List<string>();

    private static readonly JapanManager instance = new JapanManager();
    public static JapanManager Instance { get { return instance; } }

    public void Tracking(string eventName, string value) {
        Calls.Add("Tracking(" + eventName + "," + value + ")");
    }
}
