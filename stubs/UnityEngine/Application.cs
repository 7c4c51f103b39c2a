// Stand-in for UnityEngine (Unity 4 engine API): Application, PlayerPrefs, Time, Debug, Input, KeyCode, Screen, platform and language enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine {
    /// <summary>
    /// Only two of Unity's platforms are listed, and platform below always reports Android.
    /// </summary>
    public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage {
        Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
        Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
        Hugarian = 18, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24,
        Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31,
        Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
        ChineseSimplified = 40, ChineseTraditional = 41, Unknown = 42
    }

    public sealed class Application {
        static string persistentPath;
        public static string loadedLevelName { get; internal set; } = "";
        // During a frame the level loads at the end of that frame; outside RunFrame at once.
        public static void LoadLevel(string name) { PlayerLoop.LoadLevel(name); }
        /// <summary>
        /// Only writes the URL to the log; Unity opens it in the system browser.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        // Settable by the host (Unity's is read-only).
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath {
            // Unity's persistentDataPath is read-only and set per app; here the host may set it,
            // and it defaults to a folder under the system temp path.
            get { return persistentPath ?? Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent"); }
            set { persistentPath = value; }
        }
    }

    // Kept in <persistentDataPath>/PlayerPrefs.json, written on every change, re-read when the path changes.
    public sealed class PlayerPrefs {
        static Dictionary<string, string> values = new Dictionary<string, string>();   // "s:" + value
        static string loadedFrom;
        static readonly object gate = new object();

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Dictionary<string, string> Data() {
            string dir = Application.persistentDataPath;
            if (loadedFrom != dir) {
                loadedFrom = dir;
                values = new Dictionary<string, string>();
                try {
                    if (File.Exists(FilePath)) values = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? values;
                } catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot read " + FilePath + ": " + e.Message); }
            }
            return values;
        }
        static void Write() {
            try {
                Directory.CreateDirectory(Application.persistentDataPath);
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values, new JsonSerializerOptions { WriteIndented = true }));
            } catch (Exception e) { Debug.LogWarning("PlayerPrefs: cannot write " + FilePath + ": " + e.Message); }
        }
        static void Set(string key, string typed) { lock (gate) { Data()[key] = typed; Write(); } }
        static string Get(string key) {
            lock (gate) {
                // Only values stored by SetString (with the "s:" prefix) are read; this stub has
                // no Int or Float accessors, DeleteKey or Save.
                return Data().TryGetValue(key, out string v) && v.StartsWith("s:", StringComparison.Ordinal) ? v.Substring(2) : null;
            }
        }

        public static void SetString(string key, string value) { Set(key, "s:" + (value ?? "")); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key) ?? defaultValue; }
    }

    public sealed class Time {
        public static float deltaTime { get { return PlayerLoop.deltaTime; } }
        public static float unscaledDeltaTime { get { return PlayerLoop.unscaledDeltaTime; } }
        public static float time { get { return (float)PlayerLoop.time; } }
        public static int frameCount { get { return PlayerLoop.FrameCount; } }
        // 0 pauses scaled time: deltaTime, time, WaitForSeconds, Invoke, Destroy delays, animations.
        public static float timeScale {
            get { return PlayerLoop.timeScale; }
            set { PlayerLoop.timeScale = value < 0 ? 0 : value; }
        }
    }

    public sealed class Debug {
        static string Str(object message) { return message == null ? "Null" : message.ToString(); }
        /// <summary>
        /// Messages go to PlayerLoop.AddLog with a bracketed level prefix, and there are no
        /// overloads taking a context object.
        /// </summary>
        public static void Log(object message) { PlayerLoop.AddLog("[Log] " + Str(message)); }
        public static void LogWarning(object message) { PlayerLoop.AddLog("[Warning] " + Str(message)); }
        public static void LogError(object message) { PlayerLoop.AddLog("[Error] " + Str(message)); }
        public static void LogException(Exception exception) {
            if (exception == null) { LogError("Null exception"); return; }
            // Records only the exception type, its message and the innermost stack frame, not the
            // full stack trace Unity prints.
            PlayerLoop.AddLog("[Exception] " + exception.GetType().Name + ": " + exception.Message + " at " + Where(exception));
        }

        static string Where(Exception e) {
            var st = new System.Diagnostics.StackTrace(e, true);
            System.Diagnostics.StackFrame f = st.FrameCount > 0 ? st.GetFrame(0) : null;
            System.Reflection.MethodBase m = f?.GetMethod();
            if (m == null) return "(unknown)";
            string s = (m.DeclaringType != null ? m.DeclaringType.Name + "." : "") + m.Name;
            string file = f.GetFileName();
            return file != null ? s + " (" + Path.GetFileName(file) + ":" + f.GetFileLineNumber() + ")" : s;
        }
    }

    public enum KeyCode {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Home = 278, End = 279,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, Menu = 319, Mouse0 = 323, Mouse1 = 324
    }

    // Keys come from the host: SimulateKeyDown(key) makes GetKeyDown(key) true during the next frame only.
    public sealed class Input {
        static readonly HashSet<KeyCode> pending = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static void SimulateKeyDown(KeyCode key) { lock (pending) pending.Add(key); }
        internal static void BeginFrame() {
            down.Clear();
            lock (pending) { down.UnionWith(pending); pending.Clear(); }
        }
        internal static void EndFrame() { down.Clear(); }
        internal static void Reset() { down.Clear(); lock (pending) pending.Clear(); }
    }

    public sealed class Screen {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
    public sealed class SleepTimeout {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}
