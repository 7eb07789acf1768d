/*
 * Encrypts and decrypts byte arrays with the XXTEA block cipher over 32-bit words. The byte-level
 * methods pack bytes little-endian into words. encrypt appends a word holding the original byte
 * count, which decrypt uses to drop padding. The word-level methods change the array in place.
 */
using System;

public class XXTea
{
    /// <summary>
    /// ASCII bytes of the string; only the first 16 bytes (four words) are used, and a shorter key
    /// is zero-padded.
    /// </summary>
    public static byte[] XXTEA_KEY = System.Text.Encoding.ASCII.GetBytes("<XXTEA_KEY_PLACEHOLDER>");

    public static byte[] encrypt(byte[] data, byte[] key)
    {
        if (data.Length == 0)
        {
            return data;
        }
        return toByteArray(encrypt(toUIntArray(data, true), toUIntArray(key, false)), false);
    }

    public static byte[] decrypt(byte[] data, byte[] key)
    {
        if (data.Length == 0)
        {
            return data;
        }
        return toByteArray(decrypt(toUIntArray(data, false), toUIntArray(key, false)), true);
    }

    /// <summary>
    /// Arrays of fewer than two words come back unchanged, which non-empty byte input never
    /// triggers because of the length word. The round count is 6 + 52 / words, so 5 words get 16
    /// rounds. Each round adds delta to sum and mixes every word with its neighbours and a key word
    /// picked by p and e.
    /// </summary>
    public static uint[] encrypt(uint[] v, uint[] k)
    {
        uint n = (uint)(v.Length - 1);
        if (n < 1)
        {
            return v;
        }
        uint z, y, sum, e, p, q;
        if (k.Length < 4)
        {
            uint[] key = new uint[4];
            Array.Copy(k, 0, key, 0, k.Length);
            k = key;
        }
        z = v[n];
        y = v[0];
        const uint delta = 0x9E3779B9;
        sum = 0;
        q = (uint)(6 + 52 / (n + 1));
        while (q-- > 0)
        {
            sum += delta;
            e = sum >> 2 & 3;
            for (p = 0; p < n; p++)
            {
                y = v[p + 1];
                z = v[p] += (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (k[p & 3 ^ e] ^ z);
            }
            y = v[0];
            z = v[n] += (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (k[p & 3 ^ e] ^ z);
        }
        return v;
    }

    public static uint[] decrypt(uint[] v, uint[] k)
    {
        uint n = (uint)(v.Length - 1);
        if (n < 1)
        {
            return v;
        }
        uint z, y, sum, e, p;
        if (k.Length < 4)
        {
            uint[] key = new uint[4];
            Array.Copy(k, 0, key, 0, k.Length);
            k = key;
        }
        z = v[n];
        y = v[0];
        const uint delta = 0x9E3779B9;
        // Starts at the sum left by the last encryption round and walks the words backwards,
        // undoing one round each pass until sum reaches zero.
        sum = (6 + 52 / (n + 1)) * delta;
        while (sum != 0)
        {
            e = sum >> 2 & 3;
            for (p = n; p > 0; p--)
            {
                z = v[p - 1];
                y = v[p] -= (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (k[p & 3 ^ e] ^ z);
            }
            z = v[n];
            y = v[0] -= (z >> 5 ^ y << 2) + (y >> 3 ^ z << 4) ^ (sum ^ y) + (k[p & 3 ^ e] ^ z);
            sum -= delta;
        }
        return v;
    }

    private static uint[] toUIntArray(byte[] data, bool includeLength)
    {
        // Rounds the byte count up to whole words: 5 bytes give 2 words, plus a third holding 5
        // when includeLength is set.
        uint n = (data.Length & 3) == 0 ? (uint)data.Length >> 2 : ((uint)data.Length >> 2) + 1;
        uint[] result;
        if (includeLength)
        {
            result = new uint[n + 1];
            result[n] = (uint)data.Length;
        }
        else
        {
            result = new uint[n];
        }
        n = (uint)data.Length;
        for (uint i = 0; i < n; ++i)
        {
            uint a = (uint)(0xff & data[i]);
            int shift = (((int)i) & 3) << 3;
            result[i >> 2] |= a << shift;
        }
        return result;
    }

    private static byte[] toByteArray(uint[] data, bool includeLength)
    {
        uint n;
        if (includeLength)
        {
            // The stored count trims padding; a count larger than the words can hold throws.
            n = data[data.Length - 1];
        }
        else
        {
            n = (uint)(data.Length << 2);
        }
        byte[] result = new byte[n];
        for (uint i = 0; i < n; ++i)
        {
            uint d = data[i >> 2];
            int shift = (((int)i) & 3) << 3;
            result[i] = (byte)(d >> shift);
        }
        return result;
    }
}
