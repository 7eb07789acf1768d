// Stand-in for tolua (LuaInterface): LuaFunction/LuaTable, registry references into KeraLua's Lua 5.4.
// Calls go through pcall; a Lua error comes back as a LuaException. Not tolua.
using System;
using KeraLua;

namespace LuaInterface;

public abstract class LuaBaseRef : IDisposable
{
    internal LuaState state;
    internal int reference;

    internal LuaBaseRef(LuaState state, int reference)
    {
        this.state = state;
        this.reference = reference;
    }

    internal void Push(Lua l) => l.RawGetInteger(LuaRegistry.Index, reference);

    internal Lua Alive()
    {
        if (state == null || state.L == null || reference <= 0)
            throw new LuaException("the Lua state or reference was disposed");
        return state.L;
    }

    public void Dispose()
    {
        if (state != null && state.L != null && reference > 0)
            state.L.Unref(LuaRegistry.Index, reference);
        reference = 0;
    }
}

public class LuaFunction : LuaBaseRef
{
    internal LuaFunction(LuaState state, int reference) : base(state, reference) { }

    // Results come back as ToLua gives them (numbers as double, tables as LuaTable).
    public object[] Call(params object[] args)
    {
        Lua l = Alive();
        args = args ?? new object[] { null };
        l.CheckStack(args.Length + 4);
        int top = l.GetTop();
        try
        {
            Push(l);
            foreach (object a in args)
                ToLua.PushVar(l, a);
        }
        catch
        {
            l.SetTop(top);
            throw;
        }
        return state.PCall(args.Length, top);
    }

    public object[] Call<T1>(T1 a1) => Call(new object[] { a1 });

    public object[] Call<T1, T2>(T1 a1, T2 a2) => Call(new object[] { a1, a2 });

    public object[] Call<T1, T2, T3>(T1 a1, T2 a2, T3 a3) => Call(new object[] { a1, a2, a3 });
}

public class LuaTable : LuaBaseRef
{
    internal LuaTable(LuaState state, int reference) : base(state, reference) { }

    // Reads and writes go through protected helpers, so metamethods work and errors become LuaException.
    object Get(object key)
    {
        Lua l = Alive();
        int top = l.GetTop();
        state.PushHelper("get");
        Push(l);
        ToLua.PushVar(l, key);
        state.CallHelper(2, 1);
        object o = ToLua.ToVar(l, -1);
        l.SetTop(top);
        return o;
    }

    void Set(object key, object value)
    {
        Lua l = Alive();
        int top = l.GetTop();
        state.PushHelper("set");
        Push(l);
        ToLua.PushVar(l, key);
        ToLua.PushVar(l, value);
        state.CallHelper(3, 0);
        l.SetTop(top);
    }

    public object this[string key]
    {
        get { return Get(key); }
        set { Set(key, value); }
    }

    public LuaFunction GetLuaFunction(string name) => Get(name) as LuaFunction;
}
