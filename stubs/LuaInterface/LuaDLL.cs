// Stand-in for tolua (LuaInterface): LuaDLL's raw API on KeraLua's real Lua 5.4, plus the small types. Not tolua.
// No function here raises a Lua error: errors are handed back as (marker, message), and the Lua
// wrapper around every registered C# function raises them after C# has returned.
using System;
using System.Text;
using KeraLua;

namespace LuaInterface;

public delegate int LuaCSFunction(IntPtr L);

[AttributeUsage(AttributeTargets.Method)]
public class MonoPInvokeCallbackAttribute : Attribute
{
    public MonoPInvokeCallbackAttribute(Type t) { }
}

public static class LuaIndexes
{
    public const int LUA_REGISTRYINDEX = -1001000;
}

// Message: the Lua error; StackTrace: the Lua traceback (when the error came from a call), then the C# one.
public class LuaException : Exception
{
    readonly string luaTrace;

    public LuaException(string msg, string luaTrace = null) : base(msg)
    {
        this.luaTrace = luaTrace;
    }

    public override string StackTrace
    {
        get { return luaTrace == null ? base.StackTrace : luaTrace.TrimStart('\n') + "\n" + base.StackTrace; }
    }
}

public static partial class LuaDLL
{
    // The error marker: a light userdata the wrapper closure compares its first result with.
    internal static readonly IntPtr ErrorMarker = new IntPtr(0x7011a);

    internal static Lua Get(IntPtr L) => Lua.FromIntPtr(L);

    public static int lua_gettop(IntPtr L) => Get(L).GetTop();

    public static void lua_pushboolean(IntPtr L, bool b) => Get(L).PushBoolean(b);

    // Integral values go in as Lua integers, as LuaJIT's single number type prints them ("5", not "5.0").
    public static void lua_pushnumber(IntPtr L, double n)
    {
        Lua l = Get(L);
        if (n == Math.Floor(n) && Math.Abs(n) < 9007199254740992.0)
            l.PushInteger((long)n);
        else
            l.PushNumber(n);
    }

    public static void lua_pushinteger(IntPtr L, long n) => Get(L).PushInteger(n);

    public static void lua_pushstring(IntPtr L, string s)
    {
        if (s == null)
            Get(L).PushNil();
        else
            Get(L).PushBuffer(Encoding.UTF8.GetBytes(s));
    }

    public static bool lua_toboolean(IntPtr L, int idx) => Get(L).ToBoolean(idx);

    public static double lua_tonumber(IntPtr L, int idx) => Get(L).ToNumber(idx);

    public static double luaL_checknumber(IntPtr L, int pos)
    {
        Lua l = Get(L);
        if (!l.IsNumber(pos))
            throw ToLua.ArgError(l, pos, "number");
        return l.ToNumber(pos);
    }

    public static bool luaL_checkboolean(IntPtr L, int pos)
    {
        Lua l = Get(L);
        if (l.Type(pos) != LuaType.Boolean)
            throw ToLua.ArgError(l, pos, "boolean");
        return l.ToBoolean(pos);
    }

    // Hands the message back to the Lua wrapper, which raises it once C# has returned.
    public static int luaL_throw(IntPtr L, string msg)
    {
        Lua l = Get(L);
        l.CheckStack(2);
        l.PushLightUserData(ErrorMarker);
        lua_pushstring(L, msg ?? "error");
        return 2;
    }

    public static int toluaL_exception(IntPtr L, Exception e)
    {
        while (e is System.Reflection.TargetInvocationException && e.InnerException != null)
            e = e.InnerException;
        return luaL_throw(L, e.Message);
    }

    public static int toluaL_exception(IntPtr L, Exception e, object o, string msg)
    {
        return o == null ? luaL_throw(L, msg) : toluaL_exception(L, e);
    }
}
