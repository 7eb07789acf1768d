/*
 * Serializes values into an in-memory stream and reads them back, storing multi-byte numbers
 * big-endian. Strings and lengths get a variable-width length header. An instance is either a
 * writer (parameterless constructor, only the BinaryWriter exists) or a reader (byte-array
 * constructor, only the BinaryReader exists), so calling the other side's methods throws a
 * NullReferenceException. writeLength and readLength share a 1/2/4-byte header format that
 * NetworkBuffer.read also parses. writeString and readString add a +1 offset to that header so
 * null and empty strings stay distinct.
 */
using System;
using System.IO;
using System.Text;

public class ByteBuffer
{
    private MemoryStream ms;
    private BinaryReader br;
    private BinaryWriter bw;
    public ByteBuffer()
    {
        ms = new MemoryStream();
        bw = new BinaryWriter(ms);
    }

    public ByteBuffer(byte[] bytes)
    {
        ms = new MemoryStream(bytes);
        br = new BinaryReader(ms);
    }

    public int length
    {
        get
        {
            return (int)ms.Length;
        }
    }

    public byte[] toBytes()
    {
        return ms.ToArray();
    }

    public void writeBool(bool v)
    {
        bw.Write(v);
    }

    public void writeByte(byte v)
    {
        bw.Write(v);
    }

    public void writeSByte(sbyte v)
    {
        bw.Write(v);
    }

    /// <summary>
    /// Each multi-byte writer swaps the bytes from BitConverter before the little-endian
    /// BinaryWriter writes them, so the stream gets big-endian bytes; 0x1234 is written as 0x12
    /// then 0x34, and the matching read method undoes the same swap.
    /// </summary>
    public void writeShort(short v)
    {
        var temp = BitConverter.GetBytes(v);
        Array.Reverse(temp);
        bw.Write(BitConverter.ToInt16(temp, 0));
    }

    public void writeUShort(ushort v)
    {
        var temp = BitConverter.GetBytes(v);
        Array.Reverse(temp);
        bw.Write(BitConverter.ToUInt16(temp, 0));
    }

    public void writeInt(int v)
    {
        var temp = BitConverter.GetBytes(v);
        Array.Reverse(temp);
        bw.Write(BitConverter.ToInt32(temp, 0));
    }

    public void writeUInt(uint v)
    {
        var temp = BitConverter.GetBytes(v);
        Array.Reverse(temp);
        bw.Write(BitConverter.ToUInt32(temp, 0));
    }

    /// <summary>
    /// The double is cast to Int64, dropping any fraction, and readLong hands the value back as a
    /// double.
    /// </summary>
    public void writeLong(double v)
    {
        var temp = BitConverter.GetBytes((Int64)v);
        Array.Reverse(temp);
        bw.Write(BitConverter.ToInt64(temp, 0));
    }

    public void writeULong(double v)
    {
        var temp = BitConverter.GetBytes((UInt64)v);
        Array.Reverse(temp);
        bw.Write(BitConverter.ToUInt64(temp, 0));
    }

    public void writeFloat(float v)
    {
        var temp = BitConverter.GetBytes(v);
        Array.Reverse(temp);
        bw.Write(BitConverter.ToSingle(temp, 0));
    }

    public void writeDouble(double v)
    {
        var temp = BitConverter.GetBytes(v);
        Array.Reverse(temp);
        bw.Write(BitConverter.ToDouble(temp, 0));
    }

    public void writeBytes(byte[] bytes)
    {
        bw.Write(bytes);
    }

    /// <summary>
    /// The first byte marks the width: 128-255 means one byte, 64-127 two, 32-63 four. For example,
    /// 5 becomes byte 133, 300 becomes 16684 = 0x41 0x2C, and 20000 becomes 0x20 0x00 0x4E 0x20.
    /// The return value is the header size, and lengths of 536870912 or more throw.
    /// </summary>
    public int writeLength(int len)
    {
        if (len < 128)
        {
            writeByte(Convert.ToByte(len + 128));
            return 1;
        }
        else if (len < 16384)
        {
            writeShort(Convert.ToInt16(len + 16384));
            return 2;
        }
        else if (len < 536870912)
        {
            writeInt(Convert.ToInt32(len + 536870912));
            return 4;
        }
        else
        {
            throw new Exception("write invalid length " + len);
        }
    }

    /// <summary>
    /// Null is stored as length 0. Any other string is stored as count+1 followed by its
    /// characters, encoded by the BinaryWriter's default UTF-8, which readString decodes.
    /// </summary>
    public void writeString(string v)
    {
        if (v == null)
        {
            writeLength(0);
        }
        else
        {
            long start = ms.Position;
            // One spare byte is written first because the byte count is only known after encoding;
            // the header is then written back over it.
            writeByte(0);
            bw.Write(v.ToCharArray());
            long count = ms.Position - start - 1;
            long end = ms.Position;
            ms.Position = start;
            // A one-byte header fills exactly the spare byte, so the position jumps back to the
            // end. A 2- or 4-byte header overwrites the start of the characters, so they are
            // written again right after it, and the stream ends at the new position.
            if (this.writeLength(Convert.ToInt32(count) + 1) == 1)
            {
                ms.Position = end;
            }
            else
            {
                bw.Write(v.ToCharArray());
            }
        }
    }

    public bool readBool()
    {
        return br.ReadBoolean();
    }

    public byte readByte()
    {
        return br.ReadByte();
    }

    public sbyte readSByte()
    {
        return br.ReadSByte();
    }

    public short readShort()
    {
        var temp = BitConverter.GetBytes(br.ReadInt16());
        Array.Reverse(temp);
        return BitConverter.ToInt16(temp, 0);
    }

    public ushort readUShort()
    {
        var temp = BitConverter.GetBytes(br.ReadUInt16());
        Array.Reverse(temp);
        return BitConverter.ToUInt16(temp, 0);
    }

    public int readInt()
    {
        var temp = BitConverter.GetBytes(br.ReadInt32());
        Array.Reverse(temp);
        return BitConverter.ToInt32(temp, 0);
    }

    public uint readUInt()
    {
        var temp = BitConverter.GetBytes(br.ReadUInt32());
        Array.Reverse(temp);
        return BitConverter.ToUInt32(temp, 0);
    }

    public double readLong()
    {
        var temp = BitConverter.GetBytes(br.ReadInt64());
        Array.Reverse(temp);
        return BitConverter.ToInt64(temp, 0);
    }

    public double readULong()
    {
        var temp = BitConverter.GetBytes(br.ReadUInt64());
        Array.Reverse(temp);
        return BitConverter.ToUInt64(temp, 0);
    }

    public float readFloat()
    {
        var temp = BitConverter.GetBytes(br.ReadSingle());
        Array.Reverse(temp);
        return BitConverter.ToSingle(temp, 0);
    }

    public double readDouble()
    {
        var temp = BitConverter.GetBytes(br.ReadDouble());
        Array.Reverse(temp);
        return BitConverter.ToDouble(temp, 0);
    }

    public int readLength()
    {
        byte v = readByte();
        // Steps back over the peeked byte so the chosen read consumes the whole header before the
        // offset is removed; a first byte below 32 throws.
        ms.Position = ms.Position - 1;
        if (v >= 128)
        {
            return readByte() - 128;
        }
        else if (v >= 64)
        {
            return readShort() - 16384;
        }
        else if (v >= 32)
        {
            return readInt() - 536870912;
        }
        else
        {
            throw new Exception("read invalid length " + v);
        }
    }

    public string readString()
    {
        // Undoes the +1 from writeString: a stored 0 gives null, a stored 1 gives an empty string,
        // and a stored n reads n-1 bytes as UTF-8.
        int len = readLength() - 1;
        if (len < 0)
        {
            return null;
        }
        else if (len == 0)
        {
            return "";
        }
        else
        {
            var bytes = br.ReadBytes(len);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
