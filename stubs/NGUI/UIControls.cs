// Stand-in for NGUI (Tasharen): UIWidgetContainer, UIButtonColor, UIButton, UIProgressBar, UISlider, UIToggle.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

// Base of the interactive controls. A tap (the host sends "OnClick") on an enabled control sends
// functionName to eventReceiver (default: this object) with this control's GameObject as argument;
// both are plain prefab fields.
public class UIWidgetContainer : MonoBehaviour {
    public GameObject eventReceiver;
    public string functionName;

    protected void Notify() {
        if (string.IsNullOrEmpty(functionName)) return;
        GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
        receiver.SendMessage(functionName, Argument(receiver));
    }

    // As an NGUI EventDelegate parameter set to this control: a handler taking a component (e.g.
    // OnClick(UISprite)) gets this control's one; any other gets this GameObject.
    object Argument(GameObject receiver) {
        foreach (MonoBehaviour b in receiver.GetComponents<MonoBehaviour>())
            foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (m.Name == functionName && m.GetParameters().Length == 1 && typeof(Component).IsAssignableFrom(m.GetParameters()[0].ParameterType))
                    return GetComponent(m.GetParameters()[0].ParameterType);
        return gameObject;
    }
}

public class UIButtonColor : UIWidgetContainer {
}

public class UIButton : UIButtonColor {
    [SerializeField] bool mIsEnabled = true;
    [SerializeField] string mNormalSprite;

    public bool isEnabled {
        // As NGUI, a disabled button component, or one whose collider is off, is not enabled either.
        get { return mIsEnabled && enabled && (GetComponent<Collider>() == null || GetComponent<Collider>().enabled); }
        set { mIsEnabled = value; }
    }

    // The sprite shown in the normal state; setting it also changes the UISprite on this object.
    public string normalSprite {
        get { return mNormalSprite; }
        set {
            mNormalSprite = value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null) sprite.spriteName = value;
        }
    }

    public virtual void OnClick() {
        if (isEnabled) Notify();
    }
}

public class UIProgressBar : UIWidgetContainer {
    [SerializeField] protected float mValue = 1f;

    public float value {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar {
}

// A checkbox. Toggles with the same non-zero group are radio buttons: turning one on turns the
// others (in the scene, enabled) off.
public class UIToggle : UIWidgetContainer {
    static readonly List<UIToggle> live = new List<UIToggle>();

    public int group;
    public bool optionCanBeNone;
    [SerializeField] bool mValue;
    bool registered;

    public bool value {
        get { return mValue; }
        set {
            if (mValue == value) return;
            mValue = value;
            if (value && group != 0 && registered) {
                live.RemoveAll(t => t == null);
                foreach (UIToggle t in live.ToArray()) {
                    if (t != this && t.group == group && t.mValue) t.mValue = false;
                }
            }
        }
    }

    void OnEnable() {
        if (!live.Contains(this)) live.Add(this);
        registered = true;
    }

    void OnDisable() {
        live.Remove(this);
        registered = false;
    }

    // A tap: flips the value (a radio button in a group only turns on), then notifies.
    public void OnClick() {
        UIButton button = GetComponent<UIButton>();
        if (button != null && !button.isEnabled) return;
        if (group != 0 && mValue && !optionCanBeNone) return;
        value = !mValue;
        Notify();
    }
}
