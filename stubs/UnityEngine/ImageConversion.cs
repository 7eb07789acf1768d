// Stand-in for UnityEngine.ImageConversion (Unity engine): PNG/JPG/TGA through StbImageWriteSharp
// and StbImageSharp; EXR (uncompressed scanlines, half or float) written and read here. Not the
// real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) { return Write(tex, true, (w, d, c, s) => w.WritePng(d, tex.width, tex.height, c, s)); }
        public static byte[] EncodeToTGA(this Texture2D tex) { return Write(tex, true, (w, d, c, s) => w.WriteTga(d, tex.width, tex.height, c, s)); }
        public static byte[] EncodeToJPG(this Texture2D tex) { return EncodeToJPG(tex, 75); }
        public static byte[] EncodeToJPG(this Texture2D tex, int quality)
        {
            return Write(tex, false, (w, d, c, s) => w.WriteJpg(d, tex.width, tex.height, c, s, Mathf.Clamp(quality, 1, 100)));
        }

        // 8-bit RGB or RGBA rows, top row first.
        private static byte[] Write(Texture2D tex, bool keepAlpha, Action<ImageWriter, byte[], StbImageWriteSharp.ColorComponents, Stream> write)
        {
            bool alpha = keepAlpha && HasAlpha(tex.format);
            int n = alpha ? 4 : 3, w = tex.width, h = tex.height;
            var px = tex.GetPixels();
            var data = new byte[w * h * n];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color32 c = px[(h - 1 - y) * w + x];
                    int o = (y * w + x) * n;
                    data[o] = c.r;
                    data[o + 1] = c.g;
                    data[o + 2] = c.b;
                    if (alpha) data[o + 3] = c.a;
                }
            }
            var ms = new MemoryStream();
            write(new ImageWriter(), data, alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, ms);
            return ms.ToArray();
        }

        private static bool HasAlpha(TextureFormat f) { return f != TextureFormat.RGB24; }

        public static byte[] EncodeToEXR(this Texture2D tex) { return EncodeToEXR(tex, Texture2D.EXRFlags.None); }
        public static byte[] EncodeToEXR(this Texture2D tex, Texture2D.EXRFlags flags)
        {
            bool asFloat = (flags & Texture2D.EXRFlags.OutputAsFloat) != 0;
            string chans = HasAlpha(tex.format) ? "ABGR" : "BGR";
            int w = tex.width, h = tex.height, size = asFloat ? 4 : 2;
            var px = tex.GetPixels();
            var ms = new MemoryStream();
            var bw = new BinaryWriter(ms);
            bw.Write(20000630);
            bw.Write(2);
            Attr(bw, "channels", "chlist", chans.Length * 18 + 1);
            foreach (char c in chans)
            {
                Str(bw, c.ToString());
                bw.Write(asFloat ? 2 : 1);
                bw.Write(0);
                bw.Write(1);
                bw.Write(1);
            }
            bw.Write((byte)0);
            Attr(bw, "compression", "compression", 1);
            bw.Write((byte)0);
            foreach (var win in new[] { "dataWindow", "displayWindow" })
            {
                Attr(bw, win, "box2i", 16);
                bw.Write(0);
                bw.Write(0);
                bw.Write(w - 1);
                bw.Write(h - 1);
            }
            Attr(bw, "lineOrder", "lineOrder", 1);
            bw.Write((byte)0);
            Attr(bw, "pixelAspectRatio", "float", 4);
            bw.Write(1f);
            Attr(bw, "screenWindowCenter", "v2f", 8);
            bw.Write(0f);
            bw.Write(0f);
            Attr(bw, "screenWindowWidth", "float", 4);
            bw.Write(1f);
            bw.Write((byte)0);
            int line = w * chans.Length * size;
            long start = ms.Position + 8L * h;
            for (int y = 0; y < h; y++) bw.Write(start + y * (8L + line));
            for (int y = 0; y < h; y++)
            {
                bw.Write(y);
                bw.Write(line);
                foreach (char c in chans)
                {
                    for (int x = 0; x < w; x++)
                    {
                        Color p = px[(h - 1 - y) * w + x];
                        float v = c == 'R' ? p.r : c == 'G' ? p.g : c == 'B' ? p.b : p.a;
                        if (asFloat) bw.Write(v);
                        else bw.Write(BitConverter.HalfToUInt16Bits((Half)v));
                    }
                }
            }
            return ms.ToArray();
        }

        private static void Str(BinaryWriter bw, string s) { bw.Write(Encoding.ASCII.GetBytes(s)); bw.Write((byte)0); }
        private static void Attr(BinaryWriter bw, string name, string type, int size) { Str(bw, name); Str(bw, type); bw.Write(size); }

        public static bool LoadImage(this Texture2D tex, byte[] data) { return LoadImage(tex, data, false); }

        // Resizes the texture to the image: RGBA32 when the image has alpha, else RGB24; EXR gives
        // RGBAHalf or RGBAFloat. False for bytes that do not decode.
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null || data == null || data.Length == 0) return false;
            try
            {
                if (data.Length > 4 && BitConverter.ToInt32(data, 0) == 20000630) return ReadExr(tex, data);
                var img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
                bool alpha = img.SourceComp == StbImageSharp.ColorComponents.GreyAlpha || img.SourceComp == StbImageSharp.ColorComponents.RedGreenBlueAlpha;
                int w = img.Width, h = img.Height;
                var px = new Color[w * h];
                for (int y = 0; y < h; y++)
                {
                    for (int x = 0; x < w; x++)
                    {
                        int o = (y * w + x) * 4;
                        px[(h - 1 - y) * w + x] = new Color32(img.Data[o], img.Data[o + 1], img.Data[o + 2], img.Data[o + 3]);
                    }
                }
                tex.Init(w, h, alpha ? TextureFormat.RGBA32 : TextureFormat.RGB24);
                tex.SetPixels(px);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string ReadStr(BinaryReader br)
        {
            var sb = new StringBuilder();
            for (byte b; (b = br.ReadByte()) != 0;) sb.Append((char)b);
            return sb.ToString();
        }

        // Reads uncompressed scanline EXR files (such as EncodeToEXR's).
        private static bool ReadExr(Texture2D tex, byte[] data)
        {
            var br = new BinaryReader(new MemoryStream(data));
            br.ReadInt32();
            if ((br.ReadInt32() & 0x200) != 0) return false;
            var chans = new List<KeyValuePair<string, int>>();
            int comp = 0, x0 = 0, y0 = 0, x1 = -1, y1 = -1;
            for (string name; (name = ReadStr(br)) != "";)
            {
                ReadStr(br);
                int size = br.ReadInt32();
                long end = br.BaseStream.Position + size;
                if (name == "channels")
                {
                    for (string c; (c = ReadStr(br)) != "";)
                    {
                        chans.Add(new KeyValuePair<string, int>(c, br.ReadInt32()));
                        br.ReadBytes(12);
                    }
                }
                else if (name == "compression") comp = br.ReadByte();
                else if (name == "dataWindow") { x0 = br.ReadInt32(); y0 = br.ReadInt32(); x1 = br.ReadInt32(); y1 = br.ReadInt32(); }
                br.BaseStream.Position = end;
            }
            int w = x1 - x0 + 1, h = y1 - y0 + 1;
            if (comp != 0 || w <= 0 || h <= 0 || chans.Count == 0) return false;
            br.BaseStream.Position += 8L * h;
            var px = new Color[w * h];
            for (int i = 0; i < px.Length; i++) px[i] = new Color(0, 0, 0, 1);
            bool isFloat = chans.TrueForAll(c => c.Value == 2);
            for (int n = 0; n < h; n++)
            {
                int y = br.ReadInt32() - y0;
                br.ReadInt32();
                foreach (var c in chans)
                {
                    for (int x = 0; x < w; x++)
                    {
                        float v = c.Value == 2 ? br.ReadSingle() : c.Value == 1 ? (float)BitConverter.UInt16BitsToHalf(br.ReadUInt16()) : br.ReadUInt32();
                        int i = (h - 1 - y) * w + x;
                        Color p = px[i];
                        if (c.Key == "R") p.r = v;
                        else if (c.Key == "G") p.g = v;
                        else if (c.Key == "B") p.b = v;
                        else if (c.Key == "A") p.a = v;
                        else if (c.Key == "Y") p.r = p.g = p.b = v;
                        px[i] = p;
                    }
                }
            }
            tex.Init(w, h, isFloat ? TextureFormat.RGBAFloat : TextureFormat.RGBAHalf);
            tex.SetPixels(px);
            return true;
        }
    }
}
