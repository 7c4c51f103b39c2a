// Stand-in for Easy Save 2 (Moodkie): ES2 Save/Load/Exists and ES2Settings, one JSON file of tag -> value per identifier.
using UnityEngine;
using ES2Internal;

public class ES2Settings {
    public string tag;

    /// <summary>"file?tag=name" sets the tag.</summary>
    public ES2Settings(string identifier) {
        ES2Store.Split(identifier, out tag);
    }
}

/// <summary>
/// Values are kept in Path.Combine(Application.persistentDataPath, identifier) as a JSON object of
/// tag -> value; the file is read again on every call. An identifier may carry "?tag=name",
/// which wins over settings.tag.
/// </summary>
public class ES2 {
    public static void Save<T>(T param, string identifier, ES2Settings settings) {
        string tag;
        string file = ES2Store.Split(identifier, out tag);
        ES2Store.Write(file, tag ?? TagOf(settings), param);
    }

    public static T Load<T>(string identifier, ES2Settings settings) {
        string tag;
        string file = ES2Store.Split(identifier, out tag);
        return ES2Store.Read<T>(file, tag ?? TagOf(settings));
    }

    /// <summary>With a tag: the file exists and holds that tag. Without one: the file exists.</summary>
    public static bool Exists(string identifier, ES2Settings settings) {
        string tag;
        string file = ES2Store.Split(identifier, out tag);
        return ES2Store.Has(file, tag ?? TagOf(settings));
    }

    private static string TagOf(ES2Settings settings) {
        return settings == null ? null : settings.tag;
    }
}
