// Stand-in for the Unity engine (UnityEngine): asset types — text assets and blank art (textures, sprites, audio clips, materials, meshes).
using System;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        byte[] m_bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_bytes = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { m_name = name; m_bytes = bytes; }
        public string text
        {
            get
            {
                int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
            }
        }
        public byte[] bytes { get { return m_bytes; } }
        public override string ToString() { return text; }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, ETC_RGB4 = 34, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33 }
    public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

    public class Texture : Object
    {
        internal int m_width = 2, m_height = 2;
        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
        public FilterMode filterMode;
        public TextureWrapMode wrapMode;
        public int anisoLevel;
    }

    /// A texture keeps its pixels in memory; LoadImage keeps the encoded bytes (no decoding here).
    public class Texture2D : Texture
    {
        Color32[] m_pixels;
        byte[] m_encoded;
        public TextureFormat format = TextureFormat.RGBA32;
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_width = width; m_height = height; this.format = format;
            m_pixels = new Color32[width * height];
        }
        public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) : this(width, height, format, mipmap) { }
        public static Texture2D whiteTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels32(Fill(16, new Color32(255, 255, 255, 255))); return t; } }
        public static Texture2D blackTexture { get { Texture2D t = new Texture2D(4, 4); t.SetPixels32(Fill(16, new Color32(0, 0, 0, 255))); return t; } }
        static Color32[] Fill(int n, Color32 c) { Color32[] a = new Color32[n]; for (int i = 0; i < n; i++) a[i] = c; return a; }

        public Color GetPixel(int x, int y) { return m_pixels[Mathf.Clamp(y, 0, m_height - 1) * m_width + Mathf.Clamp(x, 0, m_width - 1)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = color; }
        public Color[] GetPixels() { Color[] r = new Color[m_pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_pixels[i]; return r; }
        public void SetPixels(Color[] colors) { for (int i = 0; i < colors.Length && i < m_pixels.Length; i++) m_pixels[i] = colors[i]; }
        public Color32[] GetPixels32() { return (Color32[])m_pixels.Clone(); }
        public void SetPixels32(Color32[] colors) { for (int i = 0; i < colors.Length && i < m_pixels.Length; i++) m_pixels[i] = colors[i]; }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        public bool Resize(int width, int height) { m_width = width; m_height = height; m_pixels = new Color32[width * height]; return true; }
        public bool LoadImage(byte[] data) { m_encoded = data; return data != null && data.Length > 0; }
        public byte[] EncodeToPNG() { return m_encoded ?? new byte[0]; }
        public byte[] EncodeToJPG() { return m_encoded ?? new byte[0]; }
    }

    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }

    public class RenderTexture : Texture
    {
        public RenderTextureFormat format;
        public int depth;
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        public bool Create() { return true; }
        public void Release() { }
        public static RenderTexture active;
    }

    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public float pixelsPerUnit = 100f;
        public Bounds bounds { get { return new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f)); } }
        public Rect textureRect { get { return rect; } }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, m_name = texture == null ? "" : texture.name };
        }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) { return Create(texture, rect, pivot, pixelsPerUnit); }
    }

    public class AudioClip : Object
    {
        public float length;
        public int samples, channels = 1, frequency = 44100;
    }

    public class Shader : Object
    {
        public static Shader Find(string name) { return new Shader { m_name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Vector2 mainTextureOffset, mainTextureScale = Vector2.one;
        public int renderQueue;
        System.Collections.Generic.Dictionary<string, object> m_props = new System.Collections.Generic.Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; m_name = source.m_name; }
        internal Material() { }
        public void SetColor(string n, Color c) { m_props[n] = c; if (n == "_Color") color = c; }
        public Color GetColor(string n) { object v; return m_props.TryGetValue(n, out v) ? (Color)v : color; }
        public void SetFloat(string n, float f) { m_props[n] = f; }
        public float GetFloat(string n) { object v; return m_props.TryGetValue(n, out v) ? (float)v : 0f; }
        public void SetInt(string n, int i) { m_props[n] = (float)i; }
        public void SetTexture(string n, Texture t) { m_props[n] = t; if (n == "_MainTex") mainTexture = t; }
        public Texture GetTexture(string n) { object v; return m_props.TryGetValue(n, out v) ? (Texture)v : mainTexture; }
        public void SetVector(string n, Vector4 v) { m_props[n] = v; }
        public bool HasProperty(string n) { return true; }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];
        public Color32[] colors32 = new Color32[0];
        public int[] triangles = new int[0];
        public Vector3[] normals = new Vector3[0];
        public Bounds bounds;
        public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
        public void MarkDynamic() { }
    }

    public class Font : Object
    {
        public Material material;
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font { m_name = fontname }; }
    }

    public class RuntimeAnimatorController : Object { }
    public class AnimationClip : Object { public float length; public bool legacy; public WrapMode wrapMode; }
    public class PhysicMaterial : Object { }
    public class GUISkin : ScriptableObject { }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }
}
