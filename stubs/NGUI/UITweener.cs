// Stand-in for NGUI (Tasharen): UITweener with TweenPosition and TweenScale.
using UnityEngine;

// Runs while enabled: waits delay, then moves its factor 0 -> 1 over duration and samples it. A
// finished Once tween disables itself and sends callWhenFinished (a prefab field) with SendMessage
// to eventReceiver (default: this object).
public abstract class UITweener : MonoBehaviour {
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
    public enum Style { Once, Loop, PingPong }

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public bool ignoreTimeScale = true;
    public GameObject eventReceiver;
    public string callWhenFinished;

    [SerializeField] float mFactor;
    [SerializeField] int mDirection = 1;
    bool mStarted;
    float mDelayLeft;

    void Update() {
        float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        if (!mStarted) {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f) {
            mDelayLeft -= dt;
            if (mDelayLeft > 0f) return;
            dt = -mDelayLeft;
            mDelayLeft = 0f;
        }
        mFactor += (duration > 0f ? dt / duration : 1f) * mDirection;

        if (style == Style.Loop) {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
            else if (mFactor < 0f) mFactor += Mathf.Ceil(-mFactor);
        } else if (style == Style.PingPong) {
            if (mFactor > 1f) { mFactor = 2f - mFactor; mDirection = -1; }
            else if (mFactor < 0f) { mFactor = -mFactor; mDirection = 1; }
            mFactor = Mathf.Clamp01(mFactor);
        }

        if (style == Style.Once && (mDirection > 0 ? mFactor >= 1f : mFactor <= 0f)) {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            Finished();
        } else {
            Sample(mFactor, false);
        }
    }

    /// <summary>
    /// Only sends callWhenFinished by SendMessage; NGUI's UITweener also runs its onFinished
    /// delegate list here, which this stub does not have.
    /// </summary>
    void Finished() {
        if (!string.IsNullOrEmpty(callWhenFinished)) {
            GameObject receiver = eventReceiver != null ? eventReceiver : gameObject;
            receiver.SendMessage(callWhenFinished);
        }
    }

    public void Sample(float factor, bool isFinished) {
        float f = Mathf.Clamp01(factor);
        switch (method) {
            case Method.EaseIn: f = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f)); break;
            case Method.EaseOut: f = Mathf.Sin(0.5f * Mathf.PI * f); break;
            case Method.EaseInOut: f = f - Mathf.Sin(2f * Mathf.PI * f) / (2f * Mathf.PI); break;
        }
        // Hands the eased factor straight to OnUpdate; NGUI's UITweener also passes it through its
        // animationCurve first, which this stub does not have.
        OnUpdate(f, isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void Play() { Play(true); }

    public void Play(bool forward) {
        mDirection = forward ? 1 : -1;
        enabled = true;
    }

    // Back to the start of the current direction, delay included, and samples it.
    public void ResetToBeginning() {
        mStarted = false;
        mFactor = mDirection < 0 ? 1f : 0f;
        Sample(mFactor, false);
    }
}

public class TweenPosition : UITweener {
    public Vector3 from;
    public Vector3 to;
    public bool worldSpace;

    public Vector3 value {
        get { return worldSpace ? transform.position : transform.localPosition; }
        set {
            if (worldSpace) transform.position = value;
            else transform.localPosition = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) {
        value = from + (to - from) * factor;
    }
}

public class TweenScale : UITweener {
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) {
        value = from + (to - from) * factor;
    }
}
