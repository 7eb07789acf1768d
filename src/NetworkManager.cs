/*
 * Runs one TCP connection without blocking. connect starts an asynchronous connect. update, called
 * repeatedly, reports the result to Lua, sends at most one queued request, starts a read of the
 * available bytes and hands each complete packet to Lua. Completion callbacks run on other threads
 * and change st, stream, errInfo and the buffer's write index only under the so lock that update
 * also holds. While st is Writing or Reading, no send, read or packet split starts.
 */
using LuaInterface;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

public class NetworkManager
{
    /// <summary>
    /// PreConnected marks a finished connect attempt, successful or not, not yet reported to Lua;
    /// Connecting, Reading and Writing mean an asynchronous operation is outstanding.
    /// </summary>
    public enum Status
    {
        PreConnected = 0,
        Connected = 1,
        Disconnected = 2,
        Connecting = 3,
        Reading = 4,
        Writing = 5
    }

    public Status st = Status.Disconnected;
    public object so = new object();
    private TcpClient client;
    private NetworkStream stream;
    private NetworkBuffer buffer = new NetworkBuffer();
    private Queue<ByteBuffer> requests = new Queue<ByteBuffer>();
    LuaFunction luaOnConnect;
    LuaFunction luaOnReceive;
    private string errInfo;

    public void connect(string ip, int port, LuaFunction onConnect, LuaFunction onReceive)
    {
        // Closes any previous socket first, so each call starts from a new client.
        disconnect();
        luaOnConnect = onConnect;
        luaOnReceive = onReceive;
        lock (so)
        {
            IPAddress[] address = Dns.GetHostAddresses(ip);
            // The first resolved address decides the socket family (IPv6 if it is IPv6, IPv4
            // otherwise), but BeginConnect gets the whole list.
            AddressFamily family = address[0].AddressFamily;
            client = new TcpClient(family == AddressFamily.InterNetworkV6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork);
            client.SendTimeout = 1000;
            client.ReceiveTimeout = 1000;
            // Disables Nagle's algorithm so small packets go out at once.
            client.NoDelay = true;
            try
            {
                st = Status.Connecting;
                errInfo = null;
                client.BeginConnect(address, port, result =>
                {
                    lock (so)
                    {
                        try
                        {
                            client.EndConnect(result);
                            stream = client.GetStream();
                        }
                        catch (Exception e)
                        {
                            errInfo = e.Message;
                        }
                        finally
                        {
                            // Set in finally so update sees the attempt as finished whether it
                            // succeeded or set errInfo.
                            st = Status.PreConnected;
                        }
                    }
                }, null);
            }
            catch (Exception e)
            {
                // Only a failure to start connecting is reported here; update reports the
                // attempt's outcome later.
                luaOnConnect.Call(false, e.Message);
            }
        }
    }

    public void disconnect()
    {
        lock (so)
        {
            if (client != null)
            {
                client.Close();
                client = null;
                st = Status.Disconnected;
            }
        }
    }

    public void send(ByteBuffer writer)
    {
        lock (requests)
        {
            // The request is only queued; update sends it once st is Connected with no write
            // pending.
            requests.Enqueue(writer);
        }
    }

    public void update()
    {
        lock (so)
        {
            if (st == Status.PreConnected)
            {
                if (errInfo != null)
                {
                    st = Status.Disconnected;
                    luaOnConnect.Call(false, errInfo);
                }
                else
                {
                    try
                    {
                        st = Status.Connected;
                        luaOnConnect.Call(true, "");
                    }
                    catch (Exception e)
                    {
                        st = Status.Disconnected;
                        luaOnConnect.Call(false, e.Message);
                    }
                }
            }
            lock (requests)
            {
                //发送
                if (st == Status.Connected && requests.Count > 0)
                {
                    // Each request must hold at least 8 bytes. The first 8 are sent as they are,
                    // and only the rest is XXTEA-encrypted. The frame header counts 8 plus the
                    // ciphertext. A 20-byte request has a 12-byte body that encrypts to 16 bytes
                    // (3 words plus a length word), so len is 24 and the header byte is 152.
                    ByteBuffer before = requests.Dequeue();
                    ByteBuffer after = new ByteBuffer();
                    byte[] data = before.toBytes();
                    byte[] header = new byte[8];
                    byte[] body = new byte[data.Length - 8];
                    Array.Copy(data, 0, header, 0, 8);
                    Array.Copy(data, 8, body, 0, body.Length);
                    byte[] encrypted = XXTea.encrypt(body, XXTea.XXTEA_KEY);
                    int len = 8 + encrypted.Length;
                    after.writeLength(len);
                    after.writeBytes(header);
                    after.writeBytes(encrypted);
                    // Writing blocks sends and reads until the write callback sets st to
                    // Connected, or to Disconnected on failure.
                    st = Status.Writing;
                    try
                    {
                        stream.BeginWrite(after.toBytes(), 0, after.length, result =>
                        {
                            lock (so)
                            {
                                try
                                {
                                    stream.EndWrite(result);
                                    st = Status.Connected;
                                }
                                catch (Exception)
                                {
                                    st = Status.Disconnected;
                                }
                            }
                        }, null);
                    }
                    catch (Exception)
                    {
                        st = Status.Disconnected;
                    }
                }
            }
            lock (buffer)
            {
                //接收
                if (st == Status.Connected)
                {
                    int available = client.Available;
                    // Reads only what the socket reports available, and skips the read when the
                    // buffer cannot make room even after compacting.
                    if (available > 0 && buffer.adjust(available))
                    {
                        st = Status.Reading;
                        int offset = buffer.ib;
                        try
                        {
                            stream.BeginRead(buffer.buffer, offset, available, result =>
                            {
                                lock (so)
                                {
                                    try
                                    {
                                        // EndRead returns the bytes actually received, which
                                        // advances the write index.
                                        buffer.ib += stream.EndRead(result);
                                        st = Status.Connected;
                                    }
                                    catch (Exception)
                                    {
                                        st = Status.Disconnected;
                                    }
                                }
                            }, null);
                        }
                        catch (Exception)
                        {
                            st = Status.Disconnected;
                        }
                    }
                }
            }
            lock (buffer)
            {
                // A null from read means the next packet is incomplete; each complete one is
                // wrapped in a reader ByteBuffer for the Lua callback.
                while (st == Status.Connected && buffer.size > 0)
                {
                    //分割包
                    byte[] bytes = buffer.read();
                    if (bytes == null)
                    {
                        break;
                    }
                    ByteBuffer packet = new ByteBuffer(bytes);
                    luaOnReceive.Call(packet);
                }
            }
        }
    }
}
