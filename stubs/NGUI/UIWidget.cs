// Stand-in for NGUI (Tasharen): UIRect, UIWidget and the drawn widgets (UISprite, UILabel, UITexture) and UIPanel, keeping their state.
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
    // The nearest UIRect on an ancestor object.
    public UIRect parent {
        get {
            Transform t = transform.parent;
            while (t != null) {
                UIRect r = t.GetComponent<UIRect>();
                if (r != null) return r;
                t = t.parent;
            }
            return null;
        }
    }
}

public class UIWidget : UIRect {
    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;

    public Color color {
        get { return mColor; }
        set { mColor = value; }
    }

    public float alpha {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }

    public int width {
        get { return mWidth; }
        set { mWidth = value < 2 ? 2 : value; }
    }

    public int height {
        get { return mHeight; }
        set { mHeight = value < 2 ? 2 : value; }
    }

    // Size in the widget's own space (width x height, not scaled).
    public Vector2 localSize {
        get { return new Vector2(mWidth, mHeight); }
    }

    // NGUI sizes a widget to its sprite's pixels; there are no atlases here, so the size stays.
    public virtual void MakePixelPerfect() { }
}

public abstract class UIBasicSprite : UIWidget {
    [SerializeField] protected float mFillAmount = 1f;

    public float fillAmount {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }
}

public class UISprite : UIBasicSprite {
    [SerializeField] string mSpriteName;

    public string spriteName {
        get { return mSpriteName; }
        set { mSpriteName = value; }
    }
}

public class UITexture : UIBasicSprite {
    [SerializeField] Texture mTexture;

    public Texture mainTexture {
        get { return mTexture; }
        set { mTexture = value; }
    }
}

public class UILabel : UIWidget {
    [SerializeField] string mText = "";

    public string text {
        get { return mText; }
        set { mText = value ?? ""; }
    }
}

public class UIPanel : UIRect {
    [SerializeField] int mDepth;

    public int depth {
        get { return mDepth; }
        set { mDepth = value; }
    }
}
