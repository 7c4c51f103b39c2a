// Stand-in for the IGAWorks Adbrix SDK and the game's IgaworksManager wrapper: events are only remembered.
using System.Collections.Generic;

public class IgaworksUnityPluginAOS {
    public enum CohortVariable {
        FIRST_TIME
    }
}

public static class IgaworksManager {
    public static readonly List<string> Calls = new List<string>();

    /// <summary>
    /// Records the call only; nothing reaches Adbrix.
    /// </summary>
    public static void AdbrixBuy(string item) {
        Calls.Add("AdbrixBuy(" + item + ")");
    }

    public static void AdbrixCohort(IgaworksUnityPluginAOS.CohortVariable cohort, string value) {
        Calls.Add("AdbrixCohort(" + cohort + "," + value + ")");
    }

    public static void AdbrixFirst(string activity) {
        Calls.Add("AdbrixFirst(" + activity + ")");
    }

    public static void AdbrixRetention(string activity) {
        Calls.Add("AdbrixRetention(" + activity + ")");
    }
}
