// Stand-in for UnityEngine (Unity 4 engine API): Renderer, TrailRenderer, ParticleSystem, AudioSource (state only; nothing is drawn or heard).
namespace UnityEngine {
    public class Renderer : Component {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material m_Material;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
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
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
    public class MeshRenderer : Renderer { }
    public sealed class ParticleSystemRenderer : Renderer { }
    public sealed class TrailRenderer : Renderer {
        public float startWidth = 1f;
        public float endWidth = 1f;
    }

    // Plays from when it is enabled; nothing is drawn.
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component {
        public int maxParticles = 1000;
        public bool isPlaying;
        public void Play() { isPlaying = true; }
        internal override void OnEngineEnable() { Play(); }
    }

    // No audio device: a source only keeps the clip name it plays and whether it plays.
    public sealed class AudioSource : Behaviour {
        public string clip;
        public bool loop;
        public bool isPlaying;
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
