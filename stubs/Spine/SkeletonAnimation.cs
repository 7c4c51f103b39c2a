// Stand-in for spine-unity (Esoteric Software, 2.x): SkeletonRenderer and SkeletonAnimation components.
using System;
using Spine;
using UnityEngine;

/// <summary>Holds the skeleton built from skeletonDataAsset (the placeholder table when none is set).</summary>
public class SkeletonRenderer : MonoBehaviour {
    public SkeletonDataAsset skeletonDataAsset;

    [NonSerialized] private Skeleton built;

    public Skeleton skeleton {
        get {
            if (built == null || built.renderer != this)
                built = new Skeleton(this, DataAsset());
            return built;
        }
    }

    private SkeletonDataAsset DataAsset() {
        if (skeletonDataAsset == null)
            skeletonDataAsset = SkeletonDataAsset.LoadFromResources("Skeleton");
        return skeletonDataAsset;
    }

    /// <summary>Rebuilds the skeleton from skeletonDataAsset (after it was swapped).</summary>
    public virtual void Reset() {
        built = new Skeleton(this, DataAsset());
    }
}

/// <summary>
/// Plays the animation named by AnimationName on track 0, advanced each Update by
/// Time.deltaTime * timeScale; its events go to state.Event. Setting a different non-empty name
/// starts it from 0 with the current loop flag; the same name does nothing; "" clears, so the same
/// name set again restarts. A name given before Awake (prefab JSON) starts in Awake.
/// </summary>
public class SkeletonAnimation : SkeletonRenderer {
    public bool loop;
    public float timeScale = 1;

    [SerializeField] private string _animationName;
    [NonSerialized] private Spine.AnimationState _state;
    [NonSerialized] private bool awoken;

    public Spine.AnimationState state {
        get {
            if (_state == null || _state.owner != this)
                _state = new Spine.AnimationState(this);
            return _state;
        }
    }

    public string AnimationName {
        get {
            if (!awoken)
                return _animationName ?? "";
            return state.ToString();
        }
        set {
            string name = value ?? "";
            if (name == AnimationName)
                return;
            _animationName = name;
            if (!awoken)
                return;
            if (name.Length == 0)
                state.ClearTrack(0);
            else
                state.SetAnimation(0, name, loop);
        }
    }

    void Awake() {
        if (awoken)
            return;
        awoken = true;
        if (!string.IsNullOrEmpty(_animationName))
            state.SetAnimation(0, _animationName, loop);
    }

    void Update() {
        Awake();
        state.Update(Time.deltaTime * timeScale);
    }

    /// <summary>Rebuilds the skeleton and restarts the current animation with the (new) data; the
    /// event subscribers stay.</summary>
    public override void Reset() {
        base.Reset();
        if (!awoken)
            return;
        string name = state.ToString();
        if (name.Length == 0)
            name = _animationName ?? "";
        state.ClearTracks();
        _animationName = name;
        if (name.Length > 0)
            state.SetAnimation(0, name, loop);
    }
}
