// Stand-in for tolua's bundled lua-cjson: cjson.encode/decode over System.Text.Json. Not lua-cjson.
// Tables whose keys are exactly 1..n encode as arrays, others as objects; JSON null is cjson.null.
using System;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using KeraLua;

namespace LuaInterface;

public static partial class LuaDLL
{
    static readonly LuaCSFunction encode = Encode, decode = Decode;

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int luaopen_cjson(IntPtr L)
    {
        LuaState state = LuaState.From(L);
        Lua l = Get(L);
        // The table holds only encode, decode and null, unlike lua-cjson, which also offers
        // cjson.new and settings such as encode_sparse_array and decode_max_depth.
        l.CreateTable(0, 3);
        l.PushString("encode");
        state.PushFunction(encode);
        l.RawSet(-3);
        l.PushString("decode");
        state.PushFunction(decode);
        l.RawSet(-3);
        l.PushString("null");
        l.PushLightUserData(IntPtr.Zero);
        l.RawSet(-3);
        return 1;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Encode(IntPtr L)
    {
        try
        {
            Lua l = Get(L);
            MemoryStream ms = new MemoryStream();
            JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            using (Utf8JsonWriter w = new Utf8JsonWriter(ms, options))
                Write(l, w, 1, 0);
            l.PushBuffer(ms.ToArray());
            return 1;
        }
        catch (Exception e)
        {
            return toluaL_exception(L, e);
        }
    }

    static void Write(Lua l, Utf8JsonWriter w, int pos, int depth)
    {
        pos = l.AbsIndex(pos);
        switch (l.Type(pos))
        {
            case LuaType.Nil or LuaType.None: w.WriteNullValue(); break;
            case LuaType.LightUserData when l.ToUserData(pos) == IntPtr.Zero: w.WriteNullValue(); break;
            case LuaType.Boolean: w.WriteBooleanValue(l.ToBoolean(pos)); break;
            case LuaType.Number when l.IsInteger(pos): w.WriteNumberValue(l.ToInteger(pos)); break;
            case LuaType.Number: w.WriteNumberValue(l.ToNumber(pos)); break;
            case LuaType.String: w.WriteStringValue(ToLua.ToStr(l, pos)); break;
            case LuaType.Table when depth > 1000: throw new LuaException("Cannot serialise, excessive nesting (1001)");
            case LuaType.Table: WriteTable(l, w, pos, depth + 1); break;
            default: throw new LuaException("Cannot serialise " + l.TypeName(l.Type(pos)) + ": type not supported");
        }
    }

    static void WriteTable(Lua l, Utf8JsonWriter w, int pos, int depth)
    {
        l.CheckStack(4);
        long count = 0, max = 0;
        bool array = true;
        l.PushNil();
        while (l.Next(pos))
        {
            count++;
            if (array && l.IsInteger(-2) && l.ToInteger(-2) > 0)
                max = Math.Max(max, l.ToInteger(-2));
            else
                array = false;
            l.Pop(1);
        }
        // A table with gaps such as {[1]=a,[3]=b} becomes an object here, while lua-cjson writes
        // it as the array [a,null,b] unless it is excessively sparse.
        if (array && count > 0 && max == count)
        {
            w.WriteStartArray();
            for (long i = 1; i <= count; i++)
            {
                l.RawGetInteger(pos, i);
                Write(l, w, -1, depth);
                l.Pop(1);
            }
            w.WriteEndArray();
            return;
        }
        w.WriteStartObject();
        l.PushNil();
        while (l.Next(pos))
        {
            LuaType kt = l.Type(-2);
            if (kt != LuaType.String && kt != LuaType.Number)
                throw new LuaException("Cannot serialise " + l.TypeName(kt) + ": table key must be a number or string");
            l.PushCopy(-2);
            w.WritePropertyName(ToLua.ToStr(l, -1));
            l.Pop(1);
            Write(l, w, -1, depth);
            l.Pop(1);
        }
        w.WriteEndObject();
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Decode(IntPtr L)
    {
        try
        {
            Lua l = Get(L);
            if (l.Type(1) != LuaType.String)
                throw ToLua.ArgError(l, 1, "string");
            // System.Text.Json's default depth limit of 64 applies, so deeper JSON fails here
            // although lua-cjson decodes up to 1000 levels by default.
            using (JsonDocument doc = JsonDocument.Parse(l.ToBuffer(1, false)))
                Push(l, doc.RootElement);
            return 1;
        }
        catch (JsonException e)
        {
            return luaL_throw(L, "Expected value but found invalid token: " + e.Message);
        }
        catch (Exception e)
        {
            return toluaL_exception(L, e);
        }
    }

    static void Push(Lua l, JsonElement e)
    {
        l.CheckStack(4);
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                l.NewTable();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    l.PushBuffer(Encoding.UTF8.GetBytes(p.Name));
                    Push(l, p.Value);
                    l.RawSet(-3);
                }
                break;
            case JsonValueKind.Array:
                l.CreateTable(e.GetArrayLength(), 0);
                int i = 0;
                foreach (JsonElement v in e.EnumerateArray())
                {
                    Push(l, v);
                    l.RawSetInteger(-2, ++i);
                }
                break;
            case JsonValueKind.String: l.PushBuffer(Encoding.UTF8.GetBytes(e.GetString())); break;
            case JsonValueKind.Number when e.TryGetInt64(out long n): l.PushInteger(n); break;
            case JsonValueKind.Number: l.PushNumber(e.GetDouble()); break;
            case JsonValueKind.True: l.PushBoolean(true); break;
            case JsonValueKind.False: l.PushBoolean(false); break;
            default: l.PushLightUserData(IntPtr.Zero); break;
        }
    }
}
