// Stand-in for NGUI (Tasharen): Localization (table from Resources/Localization.csv) and UILocalize.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

// Reads Resources.Load<TextAsset>("Localization") on first use: a CSV whose first line names the
// columns (KEY,English,Korean,...). Quoted fields may hold commas, line breaks and doubled quotes; a
// literal \n in a cell becomes a line break. Keys are case-sensitive.
public static class Localization {
    public delegate void OnLocalizeNotification();

    public static OnLocalizeNotification onLocalize;

    static Dictionary<string, string[]> mDictionary;
    static string[] mLanguages = new string[0];
    static string mLanguage = "English";


    // Setting it re-localizes: onLocalize, then every enabled UILocalize. An unknown language reads
    // the English column.
    public static string language {
        get { return mLanguage; }
        set {
            mLanguage = string.IsNullOrEmpty(value) ? "English" : value;
            if (onLocalize != null) onLocalize();
            UILocalize.LocalizeAll();
        }
    }

    public static bool Exists(string key) {
        return key != null && Table.ContainsKey(key);
    }

    // The text for the current language; an empty cell gives the English text, a missing key the key.
    public static string Get(string key) {
        if (key == null) return null;
        string[] values;
        if (!Table.TryGetValue(key, out values)) return key;
        int col = Column(mLanguage);
        string text = col < values.Length ? values[col] : null;
        if (string.IsNullOrEmpty(text)) {
            int en = Column("English");
            text = en < values.Length ? values[en] : "";
        }
        return text;
    }

    // Replaces the table with the given CSV text (the file is otherwise read on first use).
    public static void LoadCSV(string csv) {
        mDictionary = new Dictionary<string, string[]>();
        mLanguages = new string[0];
        List<string[]> rows = ParseCsv(csv ?? "");
        if (rows.Count == 0) return;
        string[] header = rows[0];
        mLanguages = new string[Math.Max(0, header.Length - 1)];
        for (int i = 1; i < header.Length; i++) mLanguages[i - 1] = header[i].Trim();
        for (int r = 1; r < rows.Count; r++) {
            string[] row = rows[r];
            if (row.Length == 0 || string.IsNullOrEmpty(row[0]) || mDictionary.ContainsKey(row[0])) continue;
            var values = new string[row.Length - 1];
            for (int i = 1; i < row.Length; i++) values[i - 1] = row[i].Replace("\\n", "\n");
            mDictionary[row[0]] = values;
        }
    }

    // The table, read from the file on first use; while the file is missing it stays empty and is
    // looked for again on the next call.
    static Dictionary<string, string[]> Table {
        get {
            if (mDictionary == null) {
                TextAsset asset = Resources.Load<TextAsset>("Localization");
                if (asset == null) return new Dictionary<string, string[]>();
                LoadCSV(asset.text);
            }
            return mDictionary;
        }
    }

    static int Column(string lang) {
        for (int i = 0; i < mLanguages.Length; i++) {
            if (string.Equals(mLanguages[i], lang, StringComparison.OrdinalIgnoreCase)) return i;
        }
        if (!string.Equals(lang, "English", StringComparison.OrdinalIgnoreCase)) return Column("English");
        return 0;
    }

    static List<string[]> ParseCsv(string text) {
        var rows = new List<string[]>();
        var fields = new List<string>();
        var cell = new StringBuilder();
        bool quoted = false, rowHasData = false;
        int i = text.Length > 0 && text[0] == '\uFEFF' ? 1 : 0;
        for (; i < text.Length; i++) {
            char c = text[i];
            if (quoted) {
                if (c != '"') cell.Append(c);
                else if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                else quoted = false;
            } else if (c == '"') {
                quoted = true;
                rowHasData = true;
            } else if (c == ',') {
                fields.Add(cell.ToString());
                cell.Clear();
                rowHasData = true;
            } else if (c == '\r' || c == '\n') {
                if (c == '\r' && i + 1 < text.Length && text[i + 1] == '\n') i++;
                EndRow(rows, fields, cell, ref rowHasData);
            } else {
                cell.Append(c);
                rowHasData = true;
            }
        }
        EndRow(rows, fields, cell, ref rowHasData);
        return rows;
    }

    static void EndRow(List<string[]> rows, List<string> fields, StringBuilder cell, ref bool rowHasData) {
        if (rowHasData) {
            fields.Add(cell.ToString());
            rows.Add(fields.ToArray());
        }
        fields.Clear();
        cell.Clear();
        rowHasData = false;
    }
}

// Sets the UILabel on its object to Localization.Get(key): on Start, on OnEnable, when asked
// (OnLocalize) and whenever Localization.language is set.
public class UILocalize : MonoBehaviour {
    static readonly List<UILocalize> live = new List<UILocalize>();

    public string key;

    void OnEnable() {
        if (!live.Contains(this)) live.Add(this);
        if (!string.IsNullOrEmpty(key)) OnLocalize();
    }

    void Start() {
        if (!string.IsNullOrEmpty(key)) OnLocalize();
    }

    void OnDisable() {
        live.Remove(this);
    }

    void OnDestroy() {
        live.Remove(this);
    }

    public void OnLocalize() {
        if (string.IsNullOrEmpty(key)) return;
        UILabel label = GetComponent<UILabel>();
        if (label != null) label.text = Localization.Get(key);
    }

    internal static void LocalizeAll() {
        live.RemoveAll(l => l == null);
        foreach (UILocalize l in live.ToArray()) {
            if (l != null && l.enabled) l.OnLocalize();
        }
    }
}
