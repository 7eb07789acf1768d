/*
 * Compresses and decompresses byte arrays with the 7-Zip SDK's LZMA coder. The data is laid out as
 * 5 property bytes, then the 8-byte uncompressed length in BitConverter byte order, then the
 * compressed stream. When enabled is false, both methods return their input unchanged, so encoder
 * and decoder must share that setting.
 */
using SevenZip.Compression.LZMA;
using System.IO;
using System;

public class Zipper
{
    public static bool enabled = true;

    public static byte[] encode(byte[] bytes, SevenZip.ICodeProgress cp = null)
    {
        if (!enabled)
        {
            return bytes;
        }
        var encoder = new SevenZip.Compression.LZMA.Encoder();
        var input = new MemoryStream(bytes);
        var output = new MemoryStream();
        encoder.WriteCoderProperties(output);
        output.Write(BitConverter.GetBytes(input.Length), 0, 8);
        encoder.Code(input, output, input.Length, -1, cp);
        return output.ToArray();
    }

    public static byte[] decode(byte[] bytes, SevenZip.ICodeProgress cp = null)
    {
        if (!enabled)
        {
            return bytes;
        }
        byte[] properties = new byte[5];
        byte[] size = new byte[8];
        var decoder = new SevenZip.Compression.LZMA.Decoder();
        var input = new MemoryStream(bytes);
        var output = new MemoryStream();
        input.Read(properties, 0, 5);
        input.Read(size, 0, 8);
        decoder.SetDecoderProperties(properties);
        // The length from the header tells the decoder exactly how many bytes to produce.
        decoder.Code(input, output, input.Length, BitConverter.ToInt64(size, 0), cp);
        return output.ToArray();
    }
}
