using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

// The game and the engine stand-in keep their state in statics: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the example does (Intro, then Main), with saves in a fresh folder, and plays it
/// with the example's commands.
/// </summary>
public static class Play {

    public static string NewSave() {
        string dir = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    // UserData's values as a new process has them: UserData.Load keeps what a save lacks.
    static readonly List<KeyValuePair<FieldInfo, object>> fresh = new List<KeyValuePair<FieldInfo, object>>();

    [ModuleInitializer]
    internal static void KeepFreshValues() {
        foreach (FieldInfo f in typeof(UserData).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            if (!f.IsLiteral && !f.IsInitOnly && (f.FieldType == typeof(string) || f.FieldType.IsValueType))
                fresh.Add(new KeyValuePair<FieldInfo, object>(f, f.GetValue(null)));
    }

    public static void Boot(string saveDir = null) {
        foreach (KeyValuePair<FieldInfo, object> value in fresh)
            value.Key.SetValue(null, value.Value);
        UserData.equipItem = new UserData.Stat("0");
        UserData.inapplist = new UserData.InAppList();
        // A tutorial left half way (a failed test) would fix every later hit.
        TutoControl.tuto = false;
        Host.Boot(saveDir ?? NewSave());
        Host.Wait(0.2f);
    }

    /// Runs example commands, one a line as typed in the example; what they print.
    public static string Do(params string[] lines) {
        StringWriter output = new StringWriter();
        foreach (string line in lines)
            Assert.True(Host.Command(line, output), line);
        return output.ToString();
    }

    /// On Main: the fight button's chapter map, then a tap on that chapter.
    public static void Chapter(int chapter) {
        Do("popup Popup_Map", "send UI_Popup/Popup_Map(Clone) OnChapter " + chapter, "wait 0.2");
    }

    /// A player past the first-time tutorial, in chapter 1 stage 1, after the title and the skipped
    /// Start talk: the lane runs. The seed fixes the engine's rolls; with sureCritical every good
    /// piece is a critical one, so the game's own System.Random crit rolls decide nothing either.
    public static void ToLane(int seed = 1, bool sureCritical = false) {
        Boot();
        UserData.TutoClear = true;
        UserData.equipItem.cri = Lock.Encrypt(sureCritical ? "100" : "0");
        UnityEngine.Random.seed = seed;
        Chapter(1);
        Do("wait 1.6", "send GameManager OnSkip", "wait 0.1");
        Assert.False(GameManager.instance.ui_talk.gameObject.activeSelf);
        Assert.True(GameManager.touchEnable);
    }

    /// Waits until the bar covers a piece (a good one only, when asked) and taps attack; the type of
    /// the piece the tap hits (OnAttack takes the highest type under the bar).
    public static KeyBoardManager.Type Tap(bool good = false, float seconds = 20) {
        for (float t = 0; t < seconds; t += Host.Frame) {
            KeyBoardManager.Type top = KeyBoardManager.Type.Normal;
            foreach (GameObject piece in KeyBoardManager.keyBoards)
                if (piece.GetComponent<KeyBoardControl>().type > top)
                    top = piece.GetComponent<KeyBoardControl>().type;
            if (GameManager.touchEnable && KeyBoardManager.keyBoards.Count > 0 && (!good || top <= KeyBoardManager.Type.Good)) {
                Host.Send("GameManager", "OnAttackButton");
                return top;
            }
            Host.Wait(Host.Frame);
        }
        throw new Exception("no piece came under the bar in " + seconds + " s");
    }

    /// The monster has one HP left: the next hit clears the stage.
    public static void LastHp() {
        GameManager.instance.monster.currentHp = Lock.Encrypt("1");
    }

    public static void NoException() {
        Assert.DoesNotContain(PlayerLoop.Log, line => line.StartsWith("[Exception]"));
    }

    /// Runs frames at the pace of real time until done. The game waits 10 s for the receipt
    /// server's answer, so this ends with the answer delivered or with the game's giving up.
    public static void Until(Func<bool> done) {
        for (float t = 0; t < 10 && !done(); t += Host.Frame) {
            Host.Wait(Host.Frame);
            Thread.Sleep((int)(Host.Frame * 1000));
        }
    }

    // A receipt server on a free local port that accepts every receipt.
    public static HttpListener ReceiptServer() {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        new Thread(() => {
            try {
                while (true) {
                    HttpListenerContext c = server.GetContext();
                    c.Response.OutputStream.Write(Encoding.UTF8.GetBytes("1000"));
                    c.Response.Close();
                }
            } catch (Exception) { }
        }) { IsBackground = true }.Start();
        Environment.SetEnvironmentVariable("RECEIPT_SERVER_URL", url);
        return server;
    }
}
