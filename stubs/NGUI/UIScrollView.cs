// Stand-in for NGUI (Tasharen): UIScrollView, UIWrapContent, UICenterOnChild and SpringPanel (no dragging; moves are instant).
using UnityEngine;

public class UIScrollView : MonoBehaviour {
    public enum Movement { Horizontal, Vertical }

    public Movement movement = Movement.Horizontal;

    internal static UIScrollView FindAbove(Transform t) {
        while (t != null) {
            UIScrollView sv = t.GetComponent<UIScrollView>();
            if (sv != null) return sv;
            t = t.parent;
        }
        return null;
    }
}

// Lays its children out in a row (itemSize apart) and reports each child's index to onInitializeItem.
public class UIWrapContent : MonoBehaviour {
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public int minIndex;
    public int maxIndex;
    public OnInitializeItem onInitializeItem;

    void Start() {
        SortBasedOnScrollMovement();
        WrapContent();
    }

    bool Horizontal {
        get {
            UIScrollView sv = UIScrollView.FindAbove(transform);
            return sv == null || sv.movement != UIScrollView.Movement.Vertical;
        }
    }

    public void SortBasedOnScrollMovement() {
        bool horizontal = Horizontal;
        for (int i = 0; i < transform.childCount; i++) {
            Transform t = transform.GetChild(i);
            Vector3 p = t.localPosition;
            t.localPosition = horizontal ? new Vector3(i * itemSize, p.y, p.z) : new Vector3(p.x, -i * itemSize, p.z);
        }
    }

    // Calls onInitializeItem(child, childIndex, realIndex) for every child; realIndex is the child's
    // slot along the axis around the start. As NGUI's first layout, a child whose wrapped slot is out of
    // [minIndex, maxIndex] (equal bounds mean no limit) keeps its own slot, even past maxIndex.
    public void WrapContent() {
        if (onInitializeItem == null) return;
        bool horizontal = Horizontal;
        for (int i = 0; i < transform.childCount; i++) {
            Transform t = transform.GetChild(i);
            float along = horizontal ? t.localPosition.x : -t.localPosition.y;
            int real = itemSize != 0 ? Mathf.RoundToInt(along / itemSize) : i;
            // As NGUI, a child past half the row wraps round to the other side when that index is in range.
            if (minIndex != maxIndex && real * 2 > transform.childCount && real - transform.childCount >= Mathf.Min(minIndex, maxIndex)) {
                real -= transform.childCount;
                t.localPosition = horizontal ? new Vector3(real * itemSize, t.localPosition.y, t.localPosition.z) : new Vector3(t.localPosition.x, -real * itemSize, t.localPosition.z);
            }
            onInitializeItem(t.gameObject, i, real);
        }
    }
}

// Centres the scroll view on one of this object's children.
public class UICenterOnChild : MonoBehaviour {
    public delegate void OnCenterCallback(GameObject centeredObject);

    public float springStrength = 8f;
    public OnCenterCallback onCenter;
    public SpringPanel.OnFinished onFinished;

    GameObject mCenteredObject;
    bool homeKnown;
    Vector3 home;

    public GameObject centeredObject { get { return mCenteredObject; } }

    // Moves the scroll view (at once) so that target sits where the view's centre was at first, then
    // calls onCenter(target) and onFinished.
    public void CenterOn(Transform target) {
        mCenteredObject = target != null ? target.gameObject : null;
        UIScrollView sv = UIScrollView.FindAbove(transform);
        if (sv != null && target != null) {
            Transform panel = sv.transform;
            if (!homeKnown) { home = panel.localPosition; homeKnown = true; }
            Vector3 rel = target.position - panel.position;
            Vector3 p = panel.localPosition;
            if (sv.movement != UIScrollView.Movement.Vertical) p.x = home.x - rel.x;
            if (sv.movement != UIScrollView.Movement.Horizontal) p.y = home.y - rel.y;
            SpringPanel.Begin(panel.gameObject, p, springStrength);
        }
        if (onCenter != null) onCenter(mCenteredObject);
        if (onFinished != null) onFinished();
    }
}

// Moves a panel to a target position. Headless: the move completes at once.
public class SpringPanel : MonoBehaviour {
    public delegate void OnFinished();

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength) {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        go.transform.localPosition = pos;
        return sp;
    }
}
