// Stand-in for SoundManagerPro (antilunchbox): SoundManager's static API, remembering what plays (no audio device).
using System.Collections.Generic;
using UnityEngine;

public enum SoundDuckingSetting {
    DoNotDuck
}

/// <summary>
/// Nothing is heard: Played lists every PlaySFX/PlaySFXLoop clip name in order, CurrentConnection
/// is the last PlayConnection level, MusicPlaying says whether that music would be on.
/// </summary>
public class SoundManager {
    public delegate void SongCallBack();

    public static readonly List<string> Played = new List<string>();
    public static string CurrentConnection = "";
    public static bool MusicPlaying;
    public static bool DisableBGM;
    public static bool DisableSFX;
    public static float CrossDuration = 1f;

    private static AudioSource sfxSource;
    private static readonly List<AudioSource> loopSources = new List<AudioSource>();

    public static void PlayConnection(string levelName, bool syncPlaybackTime = false, int trackNumber = 0) {
        CurrentConnection = levelName ?? "";
        MusicPlaying = !DisableBGM;
    }

    public static void SetCrossDuration(float duration) {
        CrossDuration = duration;
    }

    public static void SetDisableBGM(bool disabled) {
        DisableBGM = disabled;
        if (disabled)
            MusicPlaying = false;
    }

    public static void SetDisableSFX(bool disabled) {
        DisableSFX = disabled;
        if (disabled)
            StopSFX();
    }

    public static void StopMusic() {
        MusicPlaying = false;
    }

    public static void StopMusicImmediately() {
        MusicPlaying = false;
    }

    /// <summary>Records the clip and "plays" it on one hidden source, which it returns.</summary>
    public static AudioSource PlaySFX(string clipName, bool looping = false, float delay = 0, float volume = float.MaxValue, float pitch = float.MaxValue, Vector3 location = default(Vector3), SoundManager.SongCallBack runOnEndFunction = null, SoundDuckingSetting duckingSetting = SoundDuckingSetting.DoNotDuck, float duckVolume = 0, float duckPitch = 1) {
        Played.Add(clipName);
        if (sfxSource == null) {
            GameObject go = new GameObject("SoundManager SFX");
            Object.DontDestroyOnLoad(go);
            sfxSource = go.AddComponent<AudioSource>();
        }
        Begin(sfxSource, clipName, looping);
        return sfxSource;
    }

    /// <summary>Records the clip and sets it looping on the given source.</summary>
    public static AudioSource PlaySFXLoop(AudioSource aS, string clipName, bool tillDestroy = true, float volume = float.MaxValue, float pitch = float.MaxValue, float maxDuration = 0) {
        Played.Add(clipName);
        if (aS == null)
            return null;
        Begin(aS, clipName, true);
        loopSources.Remove(aS);
        loopSources.Add(aS);
        return aS;
    }

    public static void StopSFXObject(AudioSource aS) {
        if (aS != null)
            aS.Stop();
    }

    public static void StopSFX() {
        StopSFXObject(sfxSource);
        foreach (AudioSource aS in loopSources)
            StopSFXObject(aS);
        loopSources.RemoveAll(aS => aS == null);
    }

    private static void Begin(AudioSource source, string clipName, bool looping) {
        source.clip = clipName;
        source.loop = looping;
        if (!DisableSFX)
            source.Play();
    }
}
