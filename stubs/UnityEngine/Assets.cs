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

    public class Texture : Object
    {
        internal int m_width = 2, m_height = 2;
        public virtual int width { get { return m_width; } set { m_width = value; } }
        public virtual int height { get { return m_height; } set { m_height = value; } }
    }

    /// A texture; LoadImage keeps the encoded bytes (nothing is decoded or drawn).
    public class Texture2D : Texture
    {
        byte[] m_encoded;
        public Texture2D(int width, int height) { m_width = width; m_height = height; }
        /// <summary>
        /// Unity decodes PNG or JPG data, resizes the texture to the image's size and returns false
        /// for bytes that are not a valid image. Here the bytes are only stored, any non-empty
        /// array gives true, and width and height keep the values given to the constructor.
        /// </summary>
        public bool LoadImage(byte[] data) { m_encoded = data; return data != null && data.Length > 0; }
    }

    public enum RenderTextureFormat { Default = 7 }

    public class RenderTexture : Texture
    {
        public RenderTextureFormat format;
        public int depth;
        public RenderTexture(int width, int height, int depth) { m_width = width; m_height = height; this.depth = depth; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
        /// <summary>No GPU memory is held here, so there is nothing to free.</summary>
        public void Release() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;
        public float pixelsPerUnit = 100f;
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, m_name = texture == null ? "" : texture.name };
        }
    }

    public class AudioClip : Object
    {
        public float length;
    }

    /// A material: its render queue and float properties are kept.
    public class Material : Object
    {
        public int renderQueue = 2000;
        System.Collections.Generic.Dictionary<string, float> m_floats = new System.Collections.Generic.Dictionary<string, float>();
        public Material() { }
        public Material(Material source)
        {
            m_name = source.m_name; renderQueue = source.renderQueue;
            m_floats = new System.Collections.Generic.Dictionary<string, float>(source.m_floats);
        }
        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public float GetFloat(string name) { float v; return m_floats.TryGetValue(name, out v) ? v : 0f; }
    }

    /// A mesh keeps its vertices and triangles.
    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public int[] triangles = new int[0];
    }
}
