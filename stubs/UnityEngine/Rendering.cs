// Stand-in for UnityEngine (Unity 4 engine API): Renderer, TrailRenderer, ParticleSystem, AudioSource (state only; nothing is drawn or heard).
namespace UnityEngine {
    public class Renderer : Component {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        [SerializeField] string m_SortingLayerName = "Default";
        [SerializeField] int m_SortingOrder;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isVisible { get { return m_Enabled && ueGo.activeInHierarchy; } }
        // Unity hands out a per-renderer material instance on first use.
        bool instanced;
        public Material material {
            get {
                if (!instanced) {
                    m_Material = m_Material is null ? new Material { name = "Default-Material (Instance)" } : new Material(m_Material) { name = m_Material.name + " (Instance)" };
                    instanced = true;
                }
                return m_Material;
            }
            set { m_Material = value; instanced = true; }
        }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
    }
    public class MeshRenderer : Renderer { }
    public sealed class ParticleSystemRenderer : Renderer { }
    public sealed class TrailRenderer : Renderer {
        [SerializeField] float m_StartWidth = 1f;
        [SerializeField] float m_EndWidth = 1f;
        [SerializeField] float m_Time = 5f;
        public float startWidth { get { return m_StartWidth; } set { m_StartWidth = value; } }
        public float endWidth { get { return m_EndWidth; } set { m_EndWidth = value; } }
        public float time { get { return m_Time; } set { m_Time = value; } }
    }

    // Plays for `duration` seconds of scaled time unless it loops.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component {
        [SerializeField] int m_MaxParticles = 1000;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] bool m_Loop = true;
        [SerializeField] float m_Duration = 5f;
        bool playing, paused;
        double startTime;
        public int maxParticles { get { return m_MaxParticles; } set { m_MaxParticles = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float duration { get { return m_Duration; } set { m_Duration = value; } }
        public int particleCount { get { return 0; } }
        public bool isPlaying { get { return playing && !paused && (m_Loop || PlayerLoop.time < startTime + m_Duration); } }
        public bool isPaused { get { return paused; } }
        public bool isStopped { get { return !isPlaying && !paused; } }
        public void Play() { Play(true); }
        public void Play(bool withChildren) {
            if (!isPlaying) startTime = PlayerLoop.time;
            playing = true; paused = false;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) {
            playing = paused = false;
            if (withChildren) foreach (ParticleSystem p in Children()) p.Stop(false);
        }
        public void Pause() { if (playing) paused = true; }
        public void Clear() { }
        public void Emit(int count) { }
        ParticleSystem[] Children() {
            var all = ueGo.GetComponentsInChildren<ParticleSystem>(true);
            return System.Array.FindAll(all, p => !ReferenceEquals(p, this));
        }
        internal override void OnEngineEnable() { if (m_PlayOnAwake) Play(false); }
    }

    public sealed class AudioSource : Behaviour {
        [SerializeField] AudioClip m_Clip;
        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop;
        public float volume = 1f;
        public float pitch = 1f;
        public bool mute;
        public bool playOnAwake = true;
        bool playing;
        double startTime;
        // A clip with a known length stops by itself after it (unscaled time).
        public bool isPlaying {
            get { return playing && (loop || m_Clip is null || m_Clip.length <= 0 || PlayerLoop.unscaledTime < startTime + m_Clip.length); }
        }
        public float time { get { return playing ? (float)(PlayerLoop.unscaledTime - startTime) : 0f; } }
        public void Play() { playing = true; startTime = PlayerLoop.unscaledTime; }
        public void Stop() { playing = false; }
        public void Pause() { playing = false; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        internal override void OnEngineEnable() { if (playOnAwake && !(m_Clip is null)) Play(); }
    }
}
