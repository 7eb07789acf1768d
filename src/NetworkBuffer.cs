/*
 * Collects received bytes in a fixed 1 MiB array and splits them into packets whose header uses
 * ByteBuffer.writeLength's 1/2/4-byte format. ia marks where unread data starts and ib where
 * incoming bytes go. adjust must succeed before writing at ib, and read consumes from ia.
 */
using System;
using UnityEngine;

public class NetworkBuffer
{
    public const int MAX_SIZE = 1048576;

    /// <summary>
    /// When needSize more bytes would pass the end, the unread bytes move to the front, which
    /// Array.Copy handles despite the overlap. False means they would not fit even then.
    /// </summary>
    public bool adjust(int needSize)
    {
        if (ib + needSize > MAX_SIZE)
        {
            if (size + needSize > MAX_SIZE)
            {
                return false;
            }
            Array.Copy(buffer, ia, buffer, 0, size);
            ib -= ia;
            ia = 0;
            return true;
        }
        return true;
    }

    public byte[] read()
    {
        int size = ib - ia;
        int bodyLen = 0;
        int headLen = 0;
        if (size > 0)
        {
            int flag = buffer[ia];
            if (flag >= 128)
            {
                bodyLen = buffer[ia] - 128;
                headLen = 1;
            }
            else if (flag >= 64 && size >= 2)
            {
                int opt1 = buffer[ia + 1];
                // For example, 0x41 0x2C gives (65<<8)+44-16384 = 300.
                bodyLen = (flag << 8) + opt1 - 16384;
                headLen = 2;
            }
            else if (flag >= 32 && size >= 4)
            {
                int opt1 = buffer[ia + 1];
                int opt2 = buffer[ia + 2];
                int opt3 = buffer[ia + 3];
                bodyLen = (flag << 24) + (opt1 << 16) + (opt2 << 8) + opt3 - 536870912;
                headLen = 4;
            }
            else if (flag >= 32)
            {
                // A 4-byte header that has not fully arrived gives null so the caller waits.
                return null;
            }
            else
            {
                throw new Exception("read invalid length " + flag);
            }
        }
        // An incomplete body also gives null without moving ia, so the header is parsed again next
        // time. With nothing buffered, the result is an empty array and ia stays put.
        if(bodyLen > size - headLen)
        {
            return null;
        }
        byte[] result = new byte[bodyLen];
        Array.Copy(buffer, ia + headLen, result, 0, bodyLen);
        ia += headLen + bodyLen;
        return result;
    }

    public byte[] buffer = new byte[MAX_SIZE];

    public int ia = 0;

    public int ib = 0;

    public int size
    {
        get
        {
            return ib - ia;
        }
    }
}
