/*
 * Checks ByteBuffer's wire format: fixed-width numbers go out big-endian, lengths take one, two or
 * four bytes marked in the high bits of the first byte, and strings are a length followed by UTF-8
 * bytes. Each test writes into one buffer, builds a second from toBytes() and reads the values
 * back in the same order.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

public class ByteBufferTests
{
    [Fact]
    public void RoundTripsIntsShortsAndStrings()
    {
        ByteBuffer w = new ByteBuffer();
        w.writeInt(-5);
        w.writeShort(300);
        w.writeString("hello");
        w.writeString("");
        w.writeString(null);
        ByteBuffer r = new ByteBuffer(w.toBytes());
        Assert.Equal(-5, r.readInt());
        Assert.Equal(300, r.readShort());
        Assert.Equal("hello", r.readString());
        Assert.Equal("", r.readString());
        Assert.Null(r.readString());
    }

    /// <summary>
    /// In the Length rows the width shows in the top bits: 5 becomes 5+128 = 0x85, 300 becomes
    /// 300+16384 = 0x412C, and 20000 becomes 20000+0x20000000 = 0x20004E20.
    /// </summary>
    [Theory]
    [InlineData("Short", "-2", "FFFE")]
    [InlineData("UShort", "43981", "ABCD")]
    [InlineData("Int", "1", "00000001")]
    [InlineData("UInt", "4294967294", "FFFFFFFE")]
    [InlineData("Long", "-2", "FFFFFFFFFFFFFFFE")]
    [InlineData("ULong", "1099511627776", "0000010000000000")]
    [InlineData("Float", "1.5", "3FC00000")]
    [InlineData("Double", "-1.5", "BFF8000000000000")]
    [InlineData("Length", "5", "85")]
    [InlineData("Length", "300", "412C")]
    [InlineData("Length", "20000", "20004E20")]
    public void WritesEachWidthBigEndianAndReadsItBack(string type, string value, string hex)
    {
        ByteBuffer w = new ByteBuffer();
        MethodInfo m = typeof(ByteBuffer).GetMethod("write" + type);
        // Convert.ChangeType turns the text into the write method's own parameter type, so one row
        // can drive any width.
        m.Invoke(w, new[] { Convert.ChangeType(value, m.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) });
        Assert.Equal(hex, Convert.ToHexString(w.toBytes()));
        object r = typeof(ByteBuffer).GetMethod("read" + type).Invoke(new ByteBuffer(w.toBytes()), null);
        // The value read back is compared as invariant text, so rows like 1.5 or -2 match whatever
        // numeric type the reader returns.
        Assert.Equal(value, Convert.ToString(r, CultureInfo.InvariantCulture));
    }

    [Theory]
    [InlineData(null, 1)]
    [InlineData("", 1)]
    [InlineData("hi", 1)]
    [InlineData("héllo 世界", 1)]
    [InlineData("a", 127)]
    [InlineData("世", 50)]
    public void WritesStringsAfterTheirLengthAndReadsThemBack(string piece, int times)
    {
        string s = piece == null ? null : string.Concat(Enumerable.Repeat(piece, times));
        byte[] u = s == null ? new byte[0] : Encoding.UTF8.GetBytes(s);
        // The stored length is the UTF-8 byte count plus one, with 0 for null; 127 copies of "a"
        // give 128, which needs the two-byte form 0x40 0x80, and 50 copies of a three-byte
        // character give 151, written 0x40 0x97.
        int len = s == null ? 0 : u.Length + 1;
        byte[] head = len < 128 ? new[] { (byte)(len + 128) } : new[] { (byte)((len + 16384) >> 8), (byte)len };
        ByteBuffer w = new ByteBuffer();
        w.writeString(s);
        w.writeInt(7);
        Assert.Equal(head.Concat(u).Concat(new byte[] { 0, 0, 0, 7 }), w.toBytes());
        ByteBuffer r = new ByteBuffer(w.toBytes());
        Assert.Equal(s, r.readString());
        Assert.Equal(7, r.readInt());
    }

    [Fact]
    public void ReadLengthThrowsOnInvalidFirstByte()
    {
        Exception e = Assert.Throws<Exception>(() => new ByteBuffer(new byte[] { 0x1F, 0 }).readLength());
        Assert.Equal("read invalid length 31", e.Message);
    }
}
