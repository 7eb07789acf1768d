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
}
