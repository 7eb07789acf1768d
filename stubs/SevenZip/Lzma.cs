// Stand-in for SevenZip (the LZMA SDK): Encoder/Decoder handing on to SharpCompress's LzmaStream.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip
{
    public interface ICodeProgress
    {
        void SetProgress(long inSize, long outSize);
    }
}

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        readonly LzmaEncoderProperties props = new LzmaEncoderProperties();

        // The 5 property bytes (lc/lp/pb byte + dictionary size) of the encoder Code will use.
        public void WriteCoderProperties(Stream outStream)
        {
            using (var probe = new LzmaStream(props, false, new MemoryStream()))
            {
                outStream.Write(probe.Properties, 0, 5);
            }
        }

        // Raw LZMA data only: no header (the caller writes properties and length itself).
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            long start = outStream.CanSeek ? outStream.Position : 0;
            long total = 0;
            using (var lzma = new LzmaStream(props, false, outStream))
            {
                var buf = new byte[1 << 16];
                while (inSize < 0 || total < inSize)
                {
                    int want = inSize < 0 ? buf.Length : (int)Math.Min(buf.Length, inSize - total);
                    int n = inStream.Read(buf, 0, want);
                    if (n <= 0)
                    {
                        break;
                    }
                    lzma.Write(buf, 0, n);
                    total += n;
                    progress?.SetProgress(total, -1);
                }
            }
            progress?.SetProgress(total, outStream.CanSeek ? outStream.Position - start : -1);
        }
    }

    public class Decoder
    {
        byte[] properties;

        public void SetDecoderProperties(byte[] properties)
        {
            if (properties == null || properties.Length < 5)
            {
                throw new ArgumentException("LZMA properties need 5 bytes");
            }
            this.properties = (byte[])properties.Clone();
        }

        // Reads the raw LZMA data from inStream's position and writes outSize bytes to outStream.
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (properties == null)
            {
                throw new InvalidOperationException("SetDecoderProperties was not called");
            }
            long start = inStream.CanSeek ? inStream.Position : 0;
            var lzma = new LzmaStream(properties, inStream, -1, outSize);
            var buf = new byte[1 << 16];
            long total = 0;
            while (outSize < 0 || total < outSize)
            {
                int want = outSize < 0 ? buf.Length : (int)Math.Min(buf.Length, outSize - total);
                int n = lzma.Read(buf, 0, want);
                if (n <= 0)
                {
                    break;
                }
                outStream.Write(buf, 0, n);
                total += n;
                progress?.SetProgress(inStream.CanSeek ? inStream.Position - start : -1, total);
            }
            if (outSize >= 0 && total != outSize)
            {
                throw new InvalidDataException("LZMA data ended after " + total + " of " + outSize + " bytes");
            }
        }
    }
}
