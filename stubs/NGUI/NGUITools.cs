// Stand-in for NGUI (Tasharen): NGUITools (AddChild, soundVolume).
using UnityEngine;

public static class NGUITools {
    static float mVolume = 1f;

    // The volume NGUI plays its UI sounds at (0 mutes them). Only remembered here.
    public static float soundVolume {
        get { return mVolume; }
        set { mVolume = Mathf.Clamp01(value); }
    }

    // Instantiates prefab under parent, keeping the prefab's local position and scale, on the
    // parent's layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab) {
        if (prefab == null) return null;
        GameObject go = (GameObject)Object.Instantiate(prefab);
        if (go != null && parent != null) {
            Transform t = go.transform;
            Vector3 pos = prefab.transform.localPosition;
            Vector3 scale = prefab.transform.localScale;
            t.parent = parent.transform;
            t.localPosition = pos;
            t.localScale = scale;
            go.layer = parent.layer;
        }
        return go;
    }
}
