/*
 * Round-trips bytes through Zipper.encode and decode, checks the packed header, and checks that
 * turning off Zipper.enabled makes both calls return the same array.
 */
using System;
using Xunit;

public class ZipperTests
{
    [Theory]
    [InlineData(0)]
    [InlineData(300000)]
    public void DecodeGivesBackEncodedBytes(int size)
    {
        var data = new byte[size];
        for (int i = 0; i != size; i++) data[i] = (byte)(i % 251 ^ i / 1009);
        var packed = Zipper.encode(data);
        Assert.Equal(0x5D, packed[0]);
        // The original length is stored as a 64-bit value starting at byte 5.
        Assert.Equal(size, BitConverter.ToInt64(packed, 5));
        Assert.True(size == 0 || packed.Length < size / 10);
        Assert.Equal(data, Zipper.decode(packed));
    }

    [Fact]
    public void DisabledPassesBytesThrough()
    {
        var data = new byte[] { 1, 2, 3 };
        Zipper.enabled = false;
        try
        {
            Assert.Same(data, Zipper.encode(data));
            Assert.Same(data, Zipper.decode(data));
        }
        finally
        {
            // Zipper.enabled is static, so it is restored for the other tests.
            Zipper.enabled = true;
        }
    }
}
