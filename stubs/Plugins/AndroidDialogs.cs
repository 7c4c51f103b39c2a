// Stand-in for the Android Native dialog and message pop-ups (Stan's Assets): a dialog stays open until the host answers it.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum AndroidDialogResult {
    YES,
    NO
}

public class AndroidDialog {
    private static readonly List<AndroidDialog> opened = new List<AndroidDialog>();

    // The dialog on top (the last one opened and not yet answered), or null.
    public static AndroidDialog Open { get { return opened.Count > 0 ? opened[opened.Count - 1] : null; } }

    public string title, message, yes, no;
    public bool IsOpen { get; private set; }

    public event Action<AndroidDialogResult> OnComplete;

    public static AndroidDialog Create(string title, string message, string yes, string no) {
        AndroidDialog d = new AndroidDialog { title = title, message = message, yes = yes, no = no, IsOpen = true };
        opened.Add(d);
        Debug.Log("[AndroidDialog] " + title + ": " + message + " [" + yes + "/" + no + "]");
        return d;
    }

    // The host's answer: closes the open dialog and raises OnComplete(YES or NO); false when none
    // is open.
    public static bool AnswerOpen(AndroidDialogResult result) {
        AndroidDialog d = Open;
        if (d == null) {
            return false;
        }
        d.Finish(result);
        return true;
    }

    private void Finish(AndroidDialogResult result) {
        if (!IsOpen) {
            return;
        }
        IsOpen = false;
        opened.Remove(this);
        Debug.Log("[AndroidDialog] " + title + " -> " + result);
        if (OnComplete == null) {
            return;
        }
        try {
            OnComplete(result);
        } catch (Exception e) {
            Debug.LogException(e);
        }
    }
}

public class AndroidMessage {
    public static readonly List<AndroidMessage> Shown = new List<AndroidMessage>();
    public static AndroidMessage Last { get { return Shown.Count > 0 ? Shown[Shown.Count - 1] : null; } }

    public string title, message;

    public static AndroidMessage Create(string title, string message) {
        AndroidMessage m = new AndroidMessage { title = title, message = message };
        Shown.Add(m);
        Debug.Log("[AndroidMessage] " + title + ": " + message);
        return m;
    }
}
