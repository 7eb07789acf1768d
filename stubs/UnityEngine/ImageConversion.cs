// Stand-in for UnityEngine.ImageConversion (Unity engine): PNG/JPG/TGA through StbImageWriteSharp
// and StbImageSharp; EXR (uncompressed scanlines, half or float) written and read here. Not the
// real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine;

public static class ImageConversion
{
    private const int ExrMagic = 20000630;

    public static byte[] EncodeToPNG(this Texture2D tex) => Encode(tex, true, (w, d, c, s) => w.WritePng(d, tex.width, tex.height, c, s));
    public static byte[] EncodeToTGA(this Texture2D tex) => Encode(tex, true, (w, d, c, s) => w.WriteTga(d, tex.width, tex.height, c, s));
    public static byte[] EncodeToJPG(this Texture2D tex) => EncodeToJPG(tex, 75);
    public static byte[] EncodeToJPG(this Texture2D tex, int quality) =>
        Encode(tex, false, (w, d, c, s) => w.WriteJpg(d, tex.width, tex.height, c, s, Mathf.Clamp(quality, 1, 100)));

    // 8-bit RGB(A) rows, top row first; RGB24 and JPG drop alpha.
    private static byte[] Encode(Texture2D tex, bool keepAlpha, Action<ImageWriter, byte[], StbImageWriteSharp.ColorComponents, Stream> write)
    {
        int n = keepAlpha && tex.format != TextureFormat.RGB24 ? 4 : 3, w = tex.width, h = tex.height;
        var px = tex.GetPixels();
        var data = new byte[w * h * n];
        for (int i = 0; i < w * h; i++)
        {
            Color32 c = px[(h - 1 - i / w) * w + i % w];
            new[] { c.r, c.g, c.b, c.a }.AsSpan(0, n).CopyTo(data.AsSpan(i * n));
        }
        var ms = new MemoryStream();
        write(new ImageWriter(), data, n == 4 ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
        return ms.ToArray();
    }

    public static byte[] EncodeToEXR(this Texture2D tex) => EncodeToEXR(tex, Texture2D.EXRFlags.None);
    public static byte[] EncodeToEXR(this Texture2D tex, Texture2D.EXRFlags flags)
    {
        // Only OutputAsFloat is read: the CompressZIP, CompressRLE and CompressPIZ flags are
        // ignored, so the file is always uncompressed, unlike Unity.
        bool asFloat = (flags & Texture2D.EXRFlags.OutputAsFloat) != 0;
        string chans = tex.format != TextureFormat.RGB24 ? "ABGR" : "BGR";
        int w = tex.width, h = tex.height, line = w * chans.Length * (asFloat ? 4 : 2);
        var px = tex.GetPixels();
        var bw = new BinaryWriter(new MemoryStream());
        byte[] Ints(params int[] v) => v.SelectMany(BitConverter.GetBytes).ToArray();
        void Str(string s) => bw.Write(Encoding.ASCII.GetBytes(s + "\0"));
        void Attr(string name, string type, byte[] value)
        {
            Str(name + "\0" + type);
            bw.Write(value.Length);
            bw.Write(value);
        }
        bw.Write(Ints(ExrMagic, 2));
        Attr("channels", "chlist", chans.SelectMany(c => Encoding.ASCII.GetBytes(c + "\0").Concat(Ints(asFloat ? 2 : 1, 0, 1, 1))).Append((byte)0).ToArray());
        Attr("compression", "compression", new byte[1]);
        Attr("dataWindow", "box2i", Ints(0, 0, w - 1, h - 1));
        Attr("displayWindow", "box2i", Ints(0, 0, w - 1, h - 1));
        Attr("lineOrder", "lineOrder", new byte[1]);
        Attr("pixelAspectRatio", "float", BitConverter.GetBytes(1f));
        Attr("screenWindowCenter", "v2f", new byte[8]);
        Attr("screenWindowWidth", "float", BitConverter.GetBytes(1f));
        bw.Write((byte)0);
        long start = bw.BaseStream.Position + 8L * h;
        for (int y = 0; y < h; y++) bw.Write(start + y * (8L + line));
        for (int y = 0; y < h; y++)
        {
            bw.Write(Ints(y, line));
            foreach (char c in chans)
            {
                for (int x = 0; x < w; x++)
                {
                    Color p = px[(h - 1 - y) * w + x];
                    float v = c == 'R' ? p.r : c == 'G' ? p.g : c == 'B' ? p.b : p.a;
                    if (asFloat) bw.Write(v);
                    else bw.Write((Half)v);
                }
            }
        }
        return ((MemoryStream)bw.BaseStream).ToArray();
    }

    public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);

    // Resizes the texture to the image: RGBA32 when the image has alpha, else RGB24; EXR gives
    // RGBAHalf or RGBAFloat. False for bytes that do not decode.
    public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
    {
        // markNonReadable is ignored, so the texture stays readable; in Unity, true drops the CPU
        // copy after upload.
        try
        {
            if (BitConverter.ToInt32(data, 0) == ExrMagic) return ReadExr(tex, data);
            var img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            int w = img.Width, h = img.Height;
            var px = new Color[w * h];
            var d = img.Data;
            for (int i = 0; i < w * h; i++) px[(h - 1 - i / w) * w + i % w] = new Color32(d[i * 4], d[i * 4 + 1], d[i * 4 + 2], d[i * 4 + 3]);
            bool alpha = img.SourceComp == StbImageSharp.ColorComponents.GreyAlpha || img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha;
            tex.Init(w, h, alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24);
            tex.SetPixels(px);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    // Uncompressed scanline EXR only (as EncodeToEXR writes).
    private static bool ReadExr(Texture2D tex, byte[] data)
    {
        var br = new BinaryReader(new MemoryStream(data));
        string Str() { var sb = new StringBuilder(); for (byte b; (b = br.ReadByte()) != 0;) sb.Append((char)b); return sb.ToString(); }
        br.ReadInt32();
        if ((br.ReadInt32() & 0x200) != 0) return false;
        var chans = new List<(string name, int type)>();
        int comp = 0, x0 = 0, y0 = 0, x1 = -1, y1 = -1;
        for (string name; (name = Str()) != "";)
        {
            Str();
            long end = br.ReadInt32() + br.BaseStream.Position;
            if (name == "channels") for (string c; (c = Str()) != ""; br.ReadBytes(12)) chans.Add((c, br.ReadInt32()));
            if (name == "compression") comp = br.ReadByte();
            if (name == "dataWindow") (x0, y0, x1, y1) = (br.ReadInt32(), br.ReadInt32(), br.ReadInt32(), br.ReadInt32());
            br.BaseStream.Position = end;
        }
        int w = x1 - x0 + 1, h = y1 - y0 + 1;
        if (comp != 0 || w <= 0 || h <= 0) return false;
        br.BaseStream.Position += 8L * h;
        var px = new Color[w * h];
        Array.Fill(px, new Color(0, 0, 0, 1));
        for (int n = 0; n < h; n++)
        {
            int y = br.ReadInt32() - y0;
            br.ReadInt32();
            foreach (var c in chans)
            {
                for (int x = 0; x < w; x++)
                {
                    float v = c.type == 2 ? br.ReadSingle() : c.type == 1 ? (float)br.ReadHalf() : br.ReadUInt32();
                    ref Color p = ref px[(h - 1 - y) * w + x];
                    if (c.name == "R" || c.name == "Y") p.r = v;
                    if (c.name == "G" || c.name == "Y") p.g = v;
                    if (c.name == "B" || c.name == "Y") p.b = v;
                    if (c.name == "A") p.a = v;
                }
            }
        }
        tex.Init(w, h, chans.TrueForAll(c => c.type == 2) ? TextureFormat.RGBAFloat : TextureFormat.RGBAHalf);
        tex.SetPixels(px);
        return true;
    }
}
