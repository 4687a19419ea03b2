// Stand-in for the Unity engine (UnityEngine): plain built-in components (camera, renderers, animator, audio, particles, colliders) — fields hold values, nothing is drawn, played or simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (Object o in Engine.FindAll(typeof(Camera), false)) if (((Camera)o).CompareTag("MainCamera")) return (Camera)o;
                return null;
            }
        }
        public static Camera current { get { return main; } }
        public static Camera[] allCameras { get { List<Camera> l = new List<Camera>(); foreach (Object o in Engine.FindAll(typeof(Camera), false)) l.Add((Camera)o); return l.ToArray(); } }
        public static int allCamerasCount { get { return allCameras.Length; } }
        public bool orthographic = true;
        public float orthographicSize = 1f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f, farClipPlane = 1000f;
        public float depth;
        public int cullingMask = -1;
        public int eventMask = -1;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.SolidColor;
        public Rect rect = new Rect(0, 0, 1, 1);
        public RenderTexture targetTexture;
        public DepthTextureMode depthTextureMode;
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }

        // orthographic projection: screen pixels <-> world
        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 l = transform.InverseTransformPoint(p);
            float unit = Screen.height / (2f * orthographicSize);
            return new Vector3(Screen.width / 2f + l.x * unit, Screen.height / 2f + l.y * unit, l.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 s)
        {
            float unit = Screen.height / (2f * orthographicSize);
            return transform.TransformPoint(new Vector3((s.x - Screen.width / 2f) / unit, (s.y - Screen.height / 2f) / unit, s.z));
        }
        public Vector3 WorldToViewportPoint(Vector3 p) { Vector3 s = WorldToScreenPoint(p); return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToWorldPoint(Vector3 v) { return ScreenToWorldPoint(new Vector3(v.x * Screen.width, v.y * Screen.height, v.z)); }
        public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
        public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
        public Ray ScreenPointToRay(Vector3 s) { return new Ray(ScreenToWorldPoint(s), transform.forward); }
        public void Render() { }
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
        public Material sharedMaterial { get { return material; } set { material = value; } }
        public Material[] materials { get { return material == null ? new Material[0] : new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
        public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
        public int sortingOrder;
        public string sortingLayerName = "Default";
        public int sortingLayerID;
        public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
        public bool receiveShadows, castShadows;
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }
    public class LineRenderer : Renderer { public void SetPosition(int index, Vector3 p) { } public void SetVertexCount(int count) { } public int positionCount; public float startWidth, endWidth; }
    public class TrailRenderer : Renderer { public float time; }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX, flipY;
    }

    public class MeshFilter : Component
    {
        public Mesh mesh;
        public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }
    public class BoxCollider : Collider { public Vector3 center, size = Vector3.one; }
    public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
    public class CapsuleCollider : Collider { public Vector3 center; public float radius = 0.5f, height = 1f; }
    public class MeshCollider : Collider { public Mesh sharedMesh; }
    public class Collider2D : Behaviour { public bool isTrigger; public Vector2 offset; }
    public class BoxCollider2D : Collider2D { public Vector2 size = Vector2.one; }
    public class CircleCollider2D : Collider2D { public float radius = 0.5f; }
    public class PolygonCollider2D : Collider2D { public Vector2[] points = new Vector2[0]; }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic, useGravity = true;
        public float mass = 1f;
    }
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;
        public float gravityScale = 1f;
    }

    public class Light : Behaviour { public Color color = Color.white; public float intensity = 1f; }
    public class AudioListener : Behaviour { public static float volume = 1f; public static bool pause; }

    /// Plays nothing: keeps the clip and the playing state (a clip "plays" for its length in game time).
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f;
        public bool loop, mute, playOnAwake = true;
        public float time;
        float m_playStart = -1f;
        public bool isPlaying
        {
            get
            {
                if (m_playStart < 0f || Time.time < m_playStart) return false;
                return loop || (clip != null && Time.time - m_playStart < clip.length);
            }
        }
        public void Play() { m_playStart = Time.time; }
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { m_playStart = Time.time + delay; }
        public void Stop() { m_playStart = -1f; }
        public void Pause() { m_playStart = -1f; }
        public void UnPause() { if (m_playStart < 0f) m_playStart = Time.time; }
        public void PlayOneShot(AudioClip c) { }
        public void PlayOneShot(AudioClip c, float volumeScale) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position, float volume) { }
    }

    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }

    public struct AnimatorStateInfo
    {
        internal int m_hash;
        internal float m_time;
        public bool IsName(string name) { return Animator.StringToHash(name) == m_hash; }
        public int shortNameHash { get { return m_hash; } }
        public int fullPathHash { get { return m_hash; } }
        public float normalizedTime { get { return m_time; } }
        public float length { get { return 1f; } }
        public bool loop { get { return false; } }
    }

    /// Keeps parameters and the state last played; no animation runs.
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public float speed = 1f;
        public bool applyRootMotion;
        public AnimatorCullingMode cullingMode;
        Dictionary<string, object> m_params = new Dictionary<string, object>();
        int m_state;
        float m_stateStart;
        public static int StringToHash(string name) { int h = 0; foreach (char c in name) h = h * 31 + c; return h; }
        public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
        public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
        public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { m_state = stateNameHash; m_stateStart = Time.time - normalizedTime; }
        public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_hash = m_state, m_time = Time.time - m_stateStart }; }
        public void SetBool(string n, bool v) { m_params[n] = v; }
        public bool GetBool(string n) { object v; return m_params.TryGetValue(n, out v) && (bool)v; }
        public void SetInteger(string n, int v) { m_params[n] = v; }
        public int GetInteger(string n) { object v; return m_params.TryGetValue(n, out v) ? (int)v : 0; }
        public void SetFloat(string n, float v) { m_params[n] = v; }
        public float GetFloat(string n) { object v; return m_params.TryGetValue(n, out v) ? (float)v : 0f; }
        public void SetTrigger(string n) { m_params[n] = true; }
        public void ResetTrigger(string n) { m_params.Remove(n); }
        public void Rebind() { m_params.Clear(); }
        public void Update(float deltaTime) { }
    }

    public class AnimationState
    {
        public string name;
        public float time, speed = 1f, length, normalizedTime, weight;
        public bool enabled;
        public WrapMode wrapMode;
        public AnimationClip clip;
    }

    public class Animation : Behaviour, System.Collections.IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();
        string m_playing;
        public AnimationState this[string name] { get { AnimationState s; if (!m_states.TryGetValue(name, out s)) { s = new AnimationState { name = name }; m_states[name] = s; } return s; } }
        public bool isPlaying { get { return m_playing != null; } }
        public bool Play() { return Play(clip == null ? "" : clip.name); }
        public bool Play(string name) { m_playing = name; this[name].enabled = true; return true; }
        public void CrossFade(string name) { Play(name); }
        public void Stop() { m_playing = null; }
        public void Stop(string name) { if (m_playing == name) m_playing = null; }
        public bool IsPlaying(string name) { return m_playing == name; }
        public void AddClip(AnimationClip c, string name) { this[name].clip = c; }
        public int GetClipCount() { return m_states.Count; }
        public void Sample() { }
        public System.Collections.IEnumerator GetEnumerator() { return m_states.Values.GetEnumerator(); }
    }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    /// Emits nothing: keeps settings and the playing state.
    public class ParticleSystem : Component
    {
        public struct MinMaxCurve
        {
            public float constant, constantMin, constantMax;
            public MinMaxCurve(float constant) { this.constant = constant; constantMin = constantMax = constant; }
            public MinMaxCurve(float min, float max) { constant = max; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
        public struct Particle
        {
            public Vector3 position, velocity;
            public float remainingLifetime, startLifetime, startSize, rotation;
            public Color32 startColor;
        }
        public class MainModule
        {
            public float duration = 5f;
            public bool loop = true;
            public MinMaxCurve startLifetime = 5f, startSpeed = 5f, startSize = 1f, startRotation = 0f, startDelay = 0f;
            public bool startRotation3D;
            public MinMaxCurve startRotationX = 0f, startRotationY = 0f, startRotationZ = 0f;
            public Color startColor = Color.white;
            public float simulationSpeed = 1f;
            public int maxParticles = 1000;
            public bool playOnAwake = true;
            public ParticleSystemSimulationSpace simulationSpace;
        }
        public class EmissionModule { public bool enabled = true; public MinMaxCurve rateOverTime = 10f; }
        MainModule m_main = new MainModule();
        EmissionModule m_emission = new EmissionModule();
        bool m_playing, m_paused;
        public MainModule main { get { return m_main; } }
        public EmissionModule emission { get { return m_emission; } }
        public float startLifetime { get { return m_main.startLifetime.constant; } set { m_main.startLifetime = value; } }
        public float startSpeed { get { return m_main.startSpeed.constant; } set { m_main.startSpeed = value; } }
        public float startSize { get { return m_main.startSize.constant; } set { m_main.startSize = value; } }
        public float startDelay { get { return m_main.startDelay.constant; } set { m_main.startDelay = value; } }
        public Color startColor { get { return m_main.startColor; } set { m_main.startColor = value; } }
        public float duration { get { return m_main.duration; } }
        public bool loop { get { return m_main.loop; } set { m_main.loop = value; } }
        public float playbackSpeed { get { return m_main.simulationSpeed; } set { m_main.simulationSpeed = value; } }
        public int maxParticles { get { return m_main.maxParticles; } set { m_main.maxParticles = value; } }
        public bool playOnAwake { get { return m_main.playOnAwake; } set { m_main.playOnAwake = value; } }
        public float emissionRate { get { return m_emission.rateOverTime.constant; } set { m_emission.rateOverTime = value; } }
        public bool enableEmission { get { return m_emission.enabled; } set { m_emission.enabled = value; } }
        public int particleCount { get { return 0; } }
        public float time;
        public bool isPlaying { get { return m_playing && !m_paused; } }
        public bool isPaused { get { return m_paused; } }
        public bool isStopped { get { return !m_playing; } }
        public bool isEmitting { get { return m_playing; } }
        public bool IsAlive() { return m_playing && (loop || time < duration); }
        public bool IsAlive(bool withChildren) { return IsAlive(); }
        public void Play() { m_playing = true; m_paused = false; }
        public void Play(bool withChildren) { Play(); if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(); }
        public void Stop() { m_playing = false; }
        public void Stop(bool withChildren) { Stop(); if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(); }
        public void Pause() { m_paused = true; }
        public void Pause(bool withChildren) { Pause(); }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Simulate(float t) { time = t; }
        public void Simulate(float t, bool withChildren, bool restart) { time = t; }
        public void Emit(int count) { }
        public int GetParticles(Particle[] particles) { return 0; }
        public void SetParticles(Particle[] particles, int size) { }
    }
    public class ParticleSystemRenderer : Renderer { }

    public struct LayerMask
    {
        int m_Mask;
        public int value { get { return m_Mask; } set { m_Mask = value; } }
        public static implicit operator int(LayerMask m) { return m.m_Mask; }
        public static implicit operator LayerMask(int i) { return new LayerMask { m_Mask = i }; }
        static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
        public static int NameToLayer(string n) { return Array.IndexOf(s_names, n); }
        public static string LayerToName(int layer) { return layer >= 0 && layer < s_names.Length ? s_names[layer] : ""; }
        public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; } return m; }
    }
}
