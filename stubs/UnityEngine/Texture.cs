// Stand-in for UnityEngine (Unity engine): Texture2D (pixels kept in its format), Material,
// Shader, Sprite, TextAsset, ScriptableObject, RuntimeAnimatorController. Not the real engine.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, BGRA32 = 14, RGBAHalf = 17, RGBAFloat = 20 }

    public class Texture : Object
    {
        internal int m_Width, m_Height;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    // Pixels are stored as colours rounded to the format: 8-bit formats keep bytes (RGB24 reads
    // alpha back as 1, Alpha8 keeps only alpha), RGBAHalf keeps halves. Row 0 is the bottom row.
    public sealed class Texture2D : Texture
    {
        public enum EXRFlags { None = 0, OutputAsFloat = 1, CompressZIP = 2, CompressRLE = 4, CompressPIZ = 8 }

        internal static long allocatedBytes;
        private Color[] px;
        public TextureFormat format { get; private set; }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { Init(width, height, textureFormat); }

        private static int BytesPerPixel(TextureFormat f)
        {
            return f == TextureFormat.Alpha8 ? 1 : f == TextureFormat.RGB24 ? 3 : f == TextureFormat.RGBAHalf ? 8 : f == TextureFormat.RGBAFloat ? 16 : 4;
        }

        internal void Init(int w, int h, TextureFormat f)
        {
            if (w < 0 || h < 0) throw new ArgumentException("Texture dimensions must be positive");
            if (!destroyed) allocatedBytes -= (long)m_Width * m_Height * BytesPerPixel(format);
            m_Width = w;
            m_Height = h;
            format = f;
            px = new Color[w * h];
            Color c = Store(Color.clear);
            for (int i = 0; i < px.Length; i++) px[i] = c;
            allocatedBytes += (long)w * h * BytesPerPixel(f);
        }

        private static float B(float v) { return (float)Math.Round(Mathf.Clamp01(v) * 255) / 255f; }
        private static float H(float v) { return (float)(Half)v; }

        private Color Store(Color c)
        {
            switch (format)
            {
                case TextureFormat.RGBAFloat: return c;
                case TextureFormat.RGBAHalf: return new Color(H(c.r), H(c.g), H(c.b), H(c.a));
                case TextureFormat.RGB24: return new Color(B(c.r), B(c.g), B(c.b), 1);
                case TextureFormat.Alpha8: return new Color(1, 1, 1, B(c.a));
                default: return new Color(B(c.r), B(c.g), B(c.b), B(c.a));
            }
        }

        public bool Reinitialize(int width, int height) { Init(width, height, format); return true; }
        public bool Reinitialize(int width, int height, TextureFormat format, bool hasMipMap) { Init(width, height, format); return true; }
        public bool Resize(int width, int height) { return Reinitialize(width, height); }

        public Color GetPixel(int x, int y) { return px[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) px[y * m_Width + x] = Store(color); }
        public Color[] GetPixels() { return (Color[])px.Clone(); }
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Check(x, y, blockWidth, blockHeight);
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) Array.Copy(px, (y + j) * m_Width + x, r, j * blockWidth, blockWidth);
            return r;
        }
        public void SetPixels(Color[] colors) { SetPixels(0, 0, m_Width, m_Height, colors); }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            Check(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) px[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }
        public Color32[] GetPixels32() { return Array.ConvertAll(px, c => (Color32)c); }
        public void SetPixels32(Color32[] colors) { SetPixels(Array.ConvertAll(colors, c => (Color)c)); }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        private void Check(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height) throw new ArgumentException("Texture rectangle is out of bounds");
        }

        internal override Object CloneAsset()
        {
            var t = (Texture2D)base.CloneAsset();
            t.px = (Color[])px.Clone();
            allocatedBytes += (long)m_Width * m_Height * BytesPerPixel(format);
            return t;
        }

        internal override void DestroyNow()
        {
            if (!destroyed) allocatedBytes -= (long)m_Width * m_Height * BytesPerPixel(format);
            base.DestroyNow();
        }
    }

    public sealed class Shader : Object
    {
        // Any name gives a shader (there are no shader assets).
        public static Shader Find(string name) { return new Shader { m_Name = name }; }
    }

    // Keeps the values set on it; a missing property reads as zero.
    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Material(Shader shader) { this.shader = shader; m_Name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader;
            m_Name = source.m_Name;
            floats = new Dictionary<string, float>(source.floats);
            textures = new Dictionary<string, Texture>(source.textures);
            vectors = new Dictionary<string, Vector4>(source.vectors);
        }

        public Shader shader { get; set; }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public bool HasProperty(string name) { return floats.ContainsKey(name) || textures.ContainsKey(name) || vectors.ContainsKey(name); }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { return floats.TryGetValue(name, out var v) ? v : 0; }
        public void SetInt(string name, int value) { floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out var v) ? v : null; }
        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { return vectors.TryGetValue(name, out var v) ? v : Vector4.zero; }
        public void SetColor(string name, Color value) { vectors[name] = value; }
        public Color GetColor(string name) { return GetVector(name); }
        internal override Object CloneAsset() { return new Material(this); }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        // In pixels from the rect's bottom-left corner, as in Unity.
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100); }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit, m_Name = texture != null ? texture.name : "" };
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(string name, byte[] bytes) { m_Name = name; data = bytes; }
        public byte[] bytes { get { return data; } }
        public string text
        {
            get
            {
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public override string ToString() { return text; }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
    }

    public class RuntimeAnimatorController : Object { }
}
