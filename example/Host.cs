using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/// <summary>
/// The engine's part: builds the Intro, Main and Game scenes from Scenes/*.json, runs frames and turns
/// typed commands into what a player does (taps, keys, answers to native dialogs).
/// </summary>
public static class Host {

    public const float Frame = 1f / 30;

    /// Resets the engine, keeps saves under saveDir and starts at Intro.
    public static void Boot(string saveDir) {
        PlayerLoop.Reset();
        Directory.CreateDirectory(saveDir);
        Application.persistentDataPath = saveDir;
        PlayerLoop.SceneBuilder = Build;
        Application.LoadLevel("Intro");
        Wait(0.1f);
    }

    static void Build(string scene) {
        PrefabJson.InstantiateScene(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Scenes", scene + ".json")));
    }

    public static void Wait(float seconds) {
        for (float t = 0; t < seconds - 0.0001f; t += Frame)
            PlayerLoop.RunFrame(Frame);
    }

    /// A tap on a button: SendMessage to the object at path, with an optional argument (a number, an
    /// object path or a word), then one frame.
    public static void Send(string path, string method, string arg = null) {
        GameObject go = GameObject.Find(path);
        if (go == null) {
            Debug.LogError("no object " + path);
            return;
        }
        if (arg == null)
            go.SendMessage(method);
        else if (int.TryParse(arg, out int number))
            go.SendMessage(method, number);
        else if (GameObject.Find(arg) != null)
            go.SendMessage(method, GameObject.Find(arg));
        else
            go.SendMessage(method, arg);
        PlayerLoop.RunFrame(Frame);
    }

    /// Each active label's path and text, each bar's value, on Main the hero's skeleton and, in a game, the lane.
    public static string Show() {
        StringBuilder sb = new StringBuilder();
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
            if (label.enabled && label.gameObject.activeInHierarchy)
                sb.AppendLine(PathOf(label.transform) + ": " + label.text);
        foreach (UIProgressBar bar in UnityEngine.Object.FindObjectsOfType<UIProgressBar>())
            if (bar.gameObject.activeInHierarchy)
                sb.AppendLine(PathOf(bar.transform) + " = " + bar.value.ToString("0.00"));
        if (MainManager.instance != null)
            sb.AppendLine("Hero: " + MainManager.instance.mainCharacter.GetComponent<SkeletonAnimation>().skeletonDataAsset.name);
        if (GameManager.instance != null && GameManager.instance.keyBoards.gameObject.activeInHierarchy) {
            // The lane: the bar's x, then each piece (type@x); * marks the pieces under the bar.
            sb.Append("Lane: bar " + GameManager.instance.bar.transform.position.x.ToString("0.00"));
            foreach (KeyBoardControl piece in GameManager.instance.keyBoards.GetComponentsInChildren<KeyBoardControl>())
                sb.Append(" | " + piece.type + "@" + piece.transform.position.x.ToString("0.00")
                    + (KeyBoardManager.keyBoards.Contains(piece.gameObject) ? "*" : ""));
            sb.AppendLine();
        }
        return sb.ToString();
    }

    public static string PathOf(Transform t) {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
    }

    /// Runs one command line; false for an unknown command.
    public static bool Command(string line, TextWriter output) {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#"))
            return true;
        switch (w[0]) {
            case "load": Application.LoadLevel(w[1]); Wait(Frame); break;
            case "wait": Wait(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture)); break;
            case "send": Send(w[1], w[2], w.Length > 3 ? w[3] : null); break;
            case "popup": Common.PopupCreate(w[1]); Wait(Frame); break;
            case "key": Input.SimulateKeyDown((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); Wait(Frame); break;
            case "answer":
                if (!AndroidDialog.AnswerOpen(w[1] == "yes" ? AndroidDialogResult.YES : AndroidDialogResult.NO))
                    output.WriteLine("no dialog is open");
                Wait(Frame);
                break;
            case "show": output.Write(Show()); break;
            default: return false;
        }
        return true;
    }
}
