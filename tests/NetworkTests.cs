/*
 * Drives NetworkManager against a local TcpListener, with a Lua script whose onConnect and
 * onReceive record what arrives. The tests check that callbacks run only as frames are stepped,
 * that outgoing requests carry a length header, eight clear bytes and an XXTea-encrypted body,
 * that incoming packets are handed on only when whole, and how a disconnect or a reset leaves the
 * connection.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using LuaInterface;
using Xunit;

public class NetworkTests : IDisposable
{
    /// <summary>
    /// onReceive records each packet's first int and its length as 'id:length'.
    /// </summary>
    const string Main = "function start() end\nfunction update() end\nconns, got = {}, {}\n" +
        "function onConnect(ok, msg) conns[#conns + 1] = tostring(ok) .. ':' .. msg end\n" +
        "function onReceive(buf) got[#got + 1] = string.format('%d:%d', buf:readInt(), buf.length) end";

    LuaState lua;
    /// <summary>
    /// Port 0 lets the system choose a free port, which port reads back after Start.
    /// </summary>
    readonly TcpListener server = new TcpListener(IPAddress.Loopback, 0);

    int port => ((IPEndPoint)server.LocalEndpoint).Port;

    public void Dispose()
    {
        GameData.networkManager?.disconnect();
        server.Stop();
    }

    object get(string expr) => lua.DoString("return " + expr)[0];

    void connect(int p) => GameData.networkManager.connect("127.0.0.1", p, lua.GetFunction("onConnect"), lua.GetFunction("onReceive"));

    /// <summary>
    /// Starts Lua and the listener on the first call only, so later calls connect again on the same
    /// state; returns the server's end of the socket, once onConnect has run unless wait is false.
    /// </summary>
    Socket open(bool wait = true)
    {
        if (lua == null)
        {
            lua = TestGame.startLua(Main);
            server.Start();
        }
        double n = (double)get("#conns");
        connect(port);
        var accept = server.AcceptSocketAsync();
        Assert.True(accept.Wait(2000));
        Assert.True(!wait || TestGame.framesUntil(() => (double)get("#conns") > n));
        return accept.Result;
    }

    [Fact]
    public void ConnectCallsOnConnectFromUpdate()
    {
        using Socket s = open(false);
        // With no frame stepped, onConnect has not run even 20 ms after the accept.
        Thread.Sleep(20);
        Assert.Equal(0.0, get("#conns"));
        Assert.True(TestGame.framesUntil(() => (double)get("#conns") == 1));
        Assert.Equal("true:", get("conns[1]"));
    }

    [Fact]
    public void ConnectToRefusingPortCallsOnConnectFalse()
    {
        lua = TestGame.startLua(Main);
        server.Start();
        // Taking a free port and then stopping the listener leaves a port that refuses the
        // connection.
        int p = port;
        server.Stop();
        connect(p);
        Assert.True(TestGame.framesUntil(() => (double)get("#conns") == 1));
        Assert.Matches("^false:.+", (string)get("conns[1]"));
    }

    [Fact]
    public void SendWritesLengthFlagsAndEncryptedBodyOneRequestAFrame()
    {
        using Socket s = open();
        byte[][] bodies = { Encoding.UTF8.GetBytes("hello"), Enumerable.Range(0, 200).Select(i => (byte)i).ToArray() };
        for (int i = 0; i < 2; i++)
        {
            ByteBuffer b = new ByteBuffer();
            b.writeBytes(Enumerable.Range(10 * i, 8).Select(x => (byte)x).ToArray());
            b.writeBytes(bodies[i]);
            GameData.networkManager.send(b);
        }
        // One frame sends only the first request; the second arrives only as further frames are
        // stepped.
        TestGame.frames(1);
        for (int i = 0; i < 2; i++)
        {
            Assert.True(i == 0 ? SpinWait.SpinUntil(() => s.Available > 0, 2000) : TestGame.framesUntil(() => s.Available > 0));
            Thread.Sleep(20);
            byte[] d = new byte[s.Available];
            s.Receive(d);
            // A first byte of 128 or more is a one-byte header holding length+128, otherwise two
            // bytes hold length+16384; the length covers the eight clear bytes and the encrypted
            // body.
            int hs = d[0] >= 128 ? 1 : 2;
            int len = hs == 1 ? d[0] - 128 : (d[0] << 8) + d[1] - 16384;
            Assert.Equal(d.Length, hs + len);
            Assert.Equal(Enumerable.Range(10 * i, 8).Select(x => (byte)x), d.Skip(hs).Take(8));
            Assert.Equal(bodies[i], XXTea.decrypt(d.Skip(hs + 8).ToArray(), XXTea.XXTEA_KEY));
        }
    }

    static byte[] packet(int id, int n, int hs)
    {
        // Example: n = 300, hs = 2 gives h = 16684 = 0x412C, written big-endian as 0x41, 0x2C; the
        // four-byte form adds 0x20000000.
        long h = n + (hs == 1 ? 128 : hs == 2 ? 16384 : 536870912);
        byte[] p = new byte[hs + n];
        for (int i = 0; i < hs; i++)
        {
            p[i] = (byte)(h >> 8 * (hs - 1 - i));
        }
        // The id goes in the last of the body's first four bytes, so onReceive's big-endian
        // readInt returns it.
        p[hs + 3] = (byte)id;
        return p;
    }

    [Theory]
    [InlineData(10, 1)]
    [InlineData(300, 2)]
    [InlineData(20000, 4)]
    public void ReceiveHandsOnEveryWholePacketAndWaitsForSplitOnes(int n, int hs)
    {
        using Socket s = open();
        byte[] all = packet(1, n, hs).Concat(packet(2, n, hs)).Concat(packet(3, n, hs)).ToArray();
        // third is where the third packet starts; the first send stops one byte into it, which for
        // hs = 4 splits its header.
        int third = all.Length - hs - n, from = third + 1;
        s.Send(all, 0, from, SocketFlags.None);
        Thread.Sleep(20);
        Assert.True(TestGame.framesUntil(() => (double)get("#got") > 0));
        Assert.Equal(2.0, get("#got"));
        // Before each later send, five frames pass with the count still 2: first holding one byte
        // of the third packet, then half its body.
        foreach (int cut in new[] { third + hs + n / 2, all.Length })
        {
            for (int i = 0; i < 5; i++)
            {
                TestGame.frames(1);
                Thread.Sleep(5);
            }
            Assert.Equal(2.0, get("#got"));
            s.Send(all, from, cut - from, SocketFlags.None);
            from = cut;
        }
        Assert.True(TestGame.framesUntil(() => (double)get("#got") == 3));
        Assert.Equal($"1:{n} 2:{n} 3:{n}", get("table.concat(got, ' ')"));
    }

    [Fact]
    public void DisconnectClosesSocketAndConnectWorksAgain()
    {
        using Socket s = open();
        GameData.networkManager.disconnect();
        s.ReceiveTimeout = 2000;
        // A read of 0 bytes means the client closed the connection; the timeout keeps a failure
        // from hanging the test.
        Assert.Equal(0, s.Receive(new byte[1]));
        using Socket s2 = open();
        Assert.Equal("true:", get("conns[2]"));
    }

    [Fact]
    public void ResetWhileWritingLeavesTheConnectionDisconnected()
    {
        Socket s = open();
        // Linger on with a zero timeout makes Close send a reset, so the client's later write
        // meets it.
        s.LingerState = new LingerOption(true, 0);
        s.Close();
        Thread.Sleep(50);
        ByteBuffer b = new ByteBuffer();
        b.writeBytes(new byte[9]);
        GameData.networkManager.send(b);
        Assert.True(TestGame.framesUntil(() => GameData.networkManager.st == NetworkManager.Status.Disconnected));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    [InlineData(4)]
    [InlineData(5)]
    [InlineData(300)]
    public void XXTeaDecryptGivesBackWhatEncryptTook(int n)
    {
        byte[] x = Enumerable.Range(0, n).Select(i => (byte)(i * 7 + 1)).ToArray();
        byte[] e = XXTea.encrypt(x, XXTea.XXTEA_KEY);
        Assert.Equal(x, XXTea.decrypt(e, XXTea.XXTEA_KEY));
        // Beyond the round trip, the first n output bytes must differ from the input whenever it
        // is not empty.
        Assert.True(n == 0 || !e.Take(n).SequenceEqual(x));
    }
}
