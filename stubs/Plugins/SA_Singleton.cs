// Stand-in for the generic singleton base of Stan's Assets plug-ins: finds or creates one DontDestroyOnLoad object holding T.
using UnityEngine;

public abstract class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    private static T _instance;

    // Unity null semantics: a destroyed instance compares equal to null and is made again.
    public static T instance {
        get {
            if (_instance == null) {
                _instance = Object.FindObjectOfType(typeof(T)) as T;
            }
            if (_instance == null) {
                GameObject go = new GameObject(typeof(T).Name);
                Object.DontDestroyOnLoad(go);
                _instance = go.AddComponent<T>();
            }
            return _instance;
        }
    }
}
