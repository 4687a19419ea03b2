// Stand-in for the Unity engine (UnityEngine): plain built-in components (camera, renderers, audio, particles, colliders) — fields hold values, nothing is drawn, played or simulated.
using System;

namespace UnityEngine
{
    public enum DepthTextureMode { None = 0, Depth = 1 }

    public class Camera : Behaviour
    {
        /// The first active camera tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindAll(typeof(Camera), false)) if (((Camera)o).CompareTag("MainCamera")) return (Camera)o;
                return null;
            }
        }
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial = new Material();
        bool m_ownMaterial;
        /// Reading it gives this renderer its own copy of the shared material (as Unity does).
        public Material material
        {
            get { if (!m_ownMaterial) { sharedMaterial = new Material(sharedMaterial); m_ownMaterial = true; } return sharedMaterial; }
            set { sharedMaterial = value; m_ownMaterial = true; }
        }
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class MeshFilter : Component
    {
        Mesh m_mesh;
        /// Unity makes the filter's own mesh on first use.
        public Mesh mesh { get { if (m_mesh == null) m_mesh = new Mesh(); return m_mesh; } set { m_mesh = value; } }
        public Mesh sharedMesh { get { return m_mesh; } set { m_mesh = value; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }
    public class Collider2D : Behaviour { public bool isTrigger; public Vector2 offset; }
    public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }

    /// Plays nothing: keeps the clip and the playing state (a clip "plays" for its length in game time, or until Stop when looping).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop, mute, playOnAwake = true;
        float m_playStart = -1f;
        public bool isPlaying
        {
            get
            {
                if (m_playStart < 0f) return false;
                return loop || (clip != null && Time.time - m_playStart < clip.length);
            }
        }
        public void Play() { m_playStart = Time.time; }
        public void Stop() { m_playStart = -1f; }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }

    public enum ParticleSystemSimulationSpace { World = 1 }

    /// Emits nothing: keeps its settings; it counts as emitting (it plays on awake).
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
        public struct Particle
        {
            public Vector3 position, velocity;
            public float remainingLifetime;
        }
        public class MainModule
        {
            public bool startRotation3D;
            public MinMaxCurve startRotationX = 0f, startRotationY = 0f, startRotationZ = 0f;
            public ParticleSystemSimulationSpace simulationSpace;
        }
        MainModule m_main = new MainModule();
        public MainModule main { get { return m_main; } }
        public bool isEmitting { get { return true; } }
    }
}
