// Stand-in for SevenZip (the LZMA SDK): Encoder/Decoder handing on to SharpCompress's LzmaStream.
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

        // The 5 property bytes (lc/lp/pb, dictionary size) that Code's output needs.
        public void WriteCoderProperties(Stream outStream)
        {
            outStream.Write(new LzmaStream(props, false, new MemoryStream()).Properties, 0, 5);
        }

        // Raw LZMA data only; the caller writes the header.
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (var lzma = new LzmaStream(props, false, outStream))
            {
                inStream.CopyTo(lzma);
            }
            progress?.SetProgress(inSize, -1);
        }
    }

    public class Decoder
    {
        byte[] props;

        public void SetDecoderProperties(byte[] properties)
        {
            props = (byte[])properties.Clone();
        }

        // Reads raw LZMA data from inStream's position; writes outSize bytes.
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            var lzma = new LzmaStream(props, inStream, -1, outSize);
            long before = outStream.Length;
            lzma.CopyTo(outStream);
            if (outSize >= 0 && outStream.Length - before != outSize)
            {
                throw new InvalidDataException("LZMA data ends early");
            }
            progress?.SetProgress(inSize, outSize);
        }
    }
}
