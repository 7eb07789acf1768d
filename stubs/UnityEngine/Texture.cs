// Stand-in for UnityEngine (Unity engine): Texture2D (pixels kept in its format), Material, Shader,
// Sprite, TextAsset, ScriptableObject, RuntimeAnimatorController. Not the real engine.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine;

public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGBAHalf = 17, RGBAFloat = 20 }

public class Texture : Object
{
    internal int m_Width, m_Height;
    public int width => m_Width;
    public int height => m_Height;
}

// Colours are stored rounded to the format: 8-bit formats to bytes (RGB24 reads alpha back as 1),
// RGBAHalf to halves. Row 0 is the bottom row.
public sealed class Texture2D : Texture
{
    public enum EXRFlags { None = 0, OutputAsFloat = 1, CompressZIP = 2, CompressRLE = 4, CompressPIZ = 8 }

    internal static long allocatedBytes;
    private Color[] px;
    public TextureFormat format { get; private set; }

    public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
    /// <summary>
    /// mipChain is ignored. Only one level of pixels is kept, and allocatedBytes counts only that
    /// level, whereas Unity also allocates the mip levels.
    /// </summary>
    public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) => Init(width, height, textureFormat);

    private long Bytes => (long)m_Width * m_Height * (format == TextureFormat.RGB24 ? 3 : format == TextureFormat.RGBAHalf ? 8 : format == TextureFormat.RGBAFloat ? 16 : 4);

    internal void Init(int w, int h, TextureFormat f)
    {
        allocatedBytes -= Bytes;
        (m_Width, m_Height, format, px) = (w, h, f, new Color[w * h]);
        allocatedBytes += Bytes;
        Array.Fill(px, Store(Color.clear));
    }

    private static float B(float v) => (float)Math.Round(Mathf.Clamp01(v) * 255) / 255f;
    private static float H(float v) => (float)(Half)v;
    private Color Store(Color c) => format switch
    {
        TextureFormat.RGBAFloat => c,
        TextureFormat.RGBAHalf => new Color(H(c.r), H(c.g), H(c.b), H(c.a)),
        TextureFormat.RGB24 => new Color(B(c.r), B(c.g), B(c.b), 1),
        _ => new Color(B(c.r), B(c.g), B(c.b), B(c.a)),
    };

    public Color GetPixel(int x, int y) => px[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];
    public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) px[y * m_Width + x] = Store(color); }
    public Color[] GetPixels() => (Color[])px.Clone();
    public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);
    public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
    {
        if (x < 0 || y < 0 || blockWidth < 0 || blockHeight < 0 || x + blockWidth > m_Width || y + blockHeight > m_Height) throw new ArgumentException("Texture rectangle is out of bounds");
        if (colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
        for (int j = 0; j < blockHeight; j++)
        {
            for (int i = 0; i < blockWidth; i++) px[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }
    }
    /// <summary>
    /// This does nothing here, because the pixel array is what every read uses. In Unity, Apply
    /// uploads the changed pixels to the GPU.
    /// </summary>
    public void Apply() { }

    internal override Object CloneAsset()
    {
        var t = (Texture2D)base.CloneAsset();
        t.px = GetPixels();
        allocatedBytes += Bytes;
        return t;
    }
}

public sealed class Shader : Object
{
    // Any name gives a shader (there are no shader assets).
    public static Shader Find(string name) => new Shader { m_Name = name };
}

// Keeps the values set on it; a missing property reads as 0 or null.
public class Material : Object
{
    private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
    private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

    public Material(Shader shader) => (this.shader, m_Name) = (shader, shader?.name ?? "");
    public Material(Material source) : this(source.shader)
    {
        m_Name = source.m_Name;
        floats = new Dictionary<string, float>(source.floats);
        textures = new Dictionary<string, Texture>(source.textures);
    }

    public Shader shader { get; set; }
    public void SetFloat(string name, float value) => floats[name] = value;
    public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
    public void SetTexture(string name, Texture value) => textures[name] = value;
    public Texture GetTexture(string name) => textures.TryGetValue(name, out var v) ? v : null;
    internal override Object CloneAsset() => new Material(this);
}

public sealed class Sprite : Object
{
    public Texture2D texture { get; private set; }
    public Rect rect { get; private set; }

    public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
        new Sprite { texture = texture, rect = rect, m_Name = texture?.name ?? "" };
}

public class TextAsset : Object
{
    private readonly byte[] data;
    public TextAsset(string text) => data = Encoding.UTF8.GetBytes(text ?? "");
    internal TextAsset(string name, byte[] bytes) => (m_Name, data) = (name, bytes);
    public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    public override string ToString() => text;
}

public class ScriptableObject : Object
{
    /// <summary>
    /// Only the constructor runs here, and the fields are not filled. Unity's CreateInstance also
    /// calls the object's Awake and OnEnable.
    /// </summary>
    public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
}
public class RuntimeAnimatorController : Object { }
