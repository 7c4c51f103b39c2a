// Stand-in for the game's Google Play achievements reporter: achievements are only remembered (Google Play is signed out).
using System.Collections.Generic;

public static class AchievementManager {
    public static readonly List<string> Calls = new List<string>();

    public static void SubmitAbyss() { Calls.Add("SubmitAbyss"); }
    public static void SubmitArtifact() { Calls.Add("SubmitArtifact"); }
    public static void SubmitChapterAllClear() { Calls.Add("SubmitChapterAllClear"); }
    public static void SubmitCharacter() { Calls.Add("SubmitCharacter"); }
    public static void SubmitCrit100() { Calls.Add("SubmitCrit100"); }
    public static void SubmitEvs50() { Calls.Add("SubmitEvs50"); }
    public static void SubmitKillBoss11() { Calls.Add("SubmitKillBoss11"); }
    public static void SubmitKillBoss12() { Calls.Add("SubmitKillBoss12"); }
}
