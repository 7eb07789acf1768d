// Stand-in for tolua (LuaInterface): ToLua/TypeChecker marshalling between C# and KeraLua's Lua 5.4,
// objects as userdata holding an index into the state's object table. Not tolua.
// Check* helpers throw C# exceptions (the wraps' catch hands them to toluaL_exception); they
// only use raw Lua API calls, which never raise Lua errors.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface;

internal class ObjectTranslator
{
    readonly LuaState state;
    readonly List<object> objects = new List<object>();
    readonly Stack<int> free = new Stack<int>();
    readonly Dictionary<object, int> index = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
    readonly Dictionary<Type, int> classes = new Dictionary<Type, int>();
    readonly Dictionary<Type, int> metaOf = new Dictionary<Type, int>();
    int cacheRef, plainRef;

    public ObjectTranslator(LuaState state) => this.state = state;

    public void Init()
    {
        Lua L = state.L;
        state.PushHelper("cache");
        cacheRef = L.Ref(LuaRegistry.Index);
        state.PushHelper("plain");
        L.PushString("__tostring");
        state.PushFunction(ToLua.op_ToString);
        L.RawSet(-3);
        plainRef = L.Ref(LuaRegistry.Index);
    }

    public void AddClass(Type t, int reference)
    {
        classes[t] = reference;
        metaOf.Clear();
    }

    // Pushes the metatable of the nearest registered class (nil when there is none).
    public void PushClass(Lua L, Type t)
    {
        int r = ClassRef(t);
        if (r == plainRef)
            L.PushNil();
        else
            L.RawGetInteger(LuaRegistry.Index, r);
    }

    int ClassRef(Type t)
    {
        int r;
        if (t == null)
            return plainRef;
        if (metaOf.TryGetValue(t, out r))
            return r;
        Type c = t;
        while (c != null && !classes.ContainsKey(c))
            c = c.BaseType;
        return metaOf[t] = c == null ? plainRef : classes[c];
    }

    public void Push(Lua L, object o)
    {
        L.CheckStack(4);
        int idx;
        if (index.TryGetValue(o, out idx))
        {
            L.RawGetInteger(LuaRegistry.Index, cacheRef);
            if (L.RawGetInteger(-1, idx) == LuaType.UserData)
            {
                L.Remove(-2);
                return;
            }
            L.Pop(2);
        }
        // A fresh index each time a userdata is made: a dying userdata frees only its own.
        if (free.Count > 0)
        {
            idx = free.Pop();
            objects[idx] = o;
        }
        else
        {
            idx = objects.Count;
            objects.Add(o);
        }
        index[o] = idx;
        Marshal.WriteInt32(L.NewUserData(4), idx);
        L.RawGetInteger(LuaRegistry.Index, ClassRef(o.GetType()));
        L.SetMetaTable(-2);
        L.RawGetInteger(LuaRegistry.Index, cacheRef);
        L.PushCopy(-2);
        L.RawSetInteger(-2, idx);
        L.Pop(1);
    }

    // The object of a userdata made here, or null (also for other userdata such as io files).
    public object Get(Lua L, int pos)
    {
        int idx = Index(L, pos);
        return idx < 0 ? null : objects[idx];
    }

    int Index(Lua L, int pos)
    {
        if (L.Type(pos) != LuaType.UserData || !L.GetMetaTable(pos))
            return -1;
        L.PushString(".cs");
        bool ours = L.RawGet(-2) == LuaType.Boolean;
        L.Pop(2);
        return ours ? Marshal.ReadInt32(L.ToUserData(pos)) : -1;
    }

    public void Free(Lua L, int pos)
    {
        int idx = Index(L, pos);
        if (idx < 0 || objects[idx] == null)
            return;
        object o = objects[idx];
        int cur;
        if (index.TryGetValue(o, out cur) && cur == idx)
            index.Remove(o);
        objects[idx] = null;
        free.Push(idx);
    }
}

public static class ToLua
{
    internal static string ToStr(Lua l, int pos)
    {
        LuaType t = l.Type(pos);
        if (t != LuaType.String && t != LuaType.Number)
            return null;
        return Encoding.UTF8.GetString(l.ToBuffer(pos, false));
    }

    internal static string TypeName(Lua l, int pos)
    {
        object o = ObjectAt(l, pos);
        return o != null ? o.GetType().Name : l.TypeName(l.Type(pos));
    }

    internal static LuaException ArgError(Lua l, int pos, string expected) =>
        new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", pos, expected, TypeName(l, pos)));

    static object ObjectAt(Lua l, int pos) => LuaState.From(l.Handle).translator.Get(l, pos);

    // Any Lua value as C#: numbers as double, tables/functions as references, userdata as objects.
    internal static object ToVar(Lua l, int pos)
    {
        LuaType t = l.Type(pos);
        if (t == LuaType.Table || t == LuaType.Function)
        {
            l.PushCopy(pos);
            int r = l.Ref(LuaRegistry.Index);
            return t == LuaType.Table ? new LuaTable(LuaState.From(l.Handle), r) : new LuaFunction(LuaState.From(l.Handle), r);
        }
        return t switch
        {
            LuaType.Boolean => l.ToBoolean(pos),
            LuaType.Number => l.ToNumber(pos),
            LuaType.String => ToStr(l, pos),
            LuaType.UserData => ObjectAt(l, pos),
            _ => null,
        };
    }

    internal static void PushVar(Lua l, object o)
    {
        l.CheckStack(4);
        switch (o)
        {
            case null: l.PushNil(); break;
            case bool b: l.PushBoolean(b); break;
            case string s: l.PushBuffer(Encoding.UTF8.GetBytes(s)); break;
            case byte[] bytes: l.PushBuffer(bytes); break;
            case LuaBaseRef r: r.Push(l); break;
            case UnityEngine.Object u when u == null: l.PushNil(); break;
            case sbyte or byte or short or ushort or int or uint or long or char: l.PushInteger(Convert.ToInt64(o)); break;
            case ulong or float or double or decimal: LuaDLL.lua_pushnumber(l.Handle, Convert.ToDouble(o)); break;
            default: LuaState.From(l.Handle).translator.Push(l, o); break;
        }
    }

    public static void CheckArgsCount(IntPtr L, int count)
    {
        int n = LuaDLL.lua_gettop(L);
        if (n != count)
            throw new LuaException(string.Format("no overload for method takes '{0}' arguments", n));
    }

    public static object ToObject(IntPtr L, int pos) => ObjectAt(Lua.FromIntPtr(L), pos);

    public static object CheckObject<T>(IntPtr L, int pos) => CheckObject(L, pos, typeof(T));

    public static object CheckObject(IntPtr L, int pos, Type t)
    {
        Lua l = Lua.FromIntPtr(L);
        if (l.IsNoneOrNil(pos))
            return null;
        object o = ObjectAt(l, pos);
        if (o == null || !t.IsInstanceOfType(o))
            throw ArgError(l, pos, t.Name);
        return o;
    }

    // tolua's byte buffers are Lua strings.
    public static byte[] CheckByteBuffer(IntPtr L, int pos)
    {
        Lua l = Lua.FromIntPtr(L);
        LuaType t = l.Type(pos);
        if (t == LuaType.String)
            return l.ToBuffer(pos, false);
        if (t == LuaType.Nil || t == LuaType.None)
            return null;
        if (ObjectAt(l, pos) is byte[] b)
            return b;
        throw ArgError(l, pos, "string");
    }

    public static string CheckString(IntPtr L, int pos)
    {
        Lua l = Lua.FromIntPtr(L);
        if (l.IsNoneOrNil(pos))
            return null;
        string s = ToStr(l, pos);
        if (s == null)
            throw ArgError(l, pos, "string");
        return s;
    }

    // A pushed C# array, or a Lua table (elements 1..n) whose elements `element` converts (null: wrong type).
    static T[] CheckArray<T>(IntPtr L, int pos, Func<Lua, int, object> element)
    {
        Lua l = Lua.FromIntPtr(L);
        if (l.IsNoneOrNil(pos))
            return null;
        if (ObjectAt(l, pos) is T[] arr)
            return arr;
        if (!l.IsTable(pos))
            throw ArgError(l, pos, typeof(T).Name + "[]");
        T[] a = new T[l.RawLen(pos)];
        l.CheckStack(2);
        for (int i = 0; i < a.Length; i++)
        {
            l.RawGetInteger(pos, i + 1);
            bool nil = l.IsNil(-1);
            object o = nil ? null : element(l, l.GetTop());
            l.Pop(1);
            if (o is T v)
                a[i] = v;
            else if (!nil || typeof(T).IsValueType)
                throw ArgError(l, pos, typeof(T).Name + "[]");
        }
        return a;
    }

    public static string[] CheckStringArray(IntPtr L, int pos) => CheckArray<string>(L, pos, ToStr);

    public static T[] CheckNumberArray<T>(IntPtr L, int pos) =>
        CheckArray<T>(L, pos, (l, i) => l.IsNumber(i) ? Convert.ChangeType(l.ToNumber(i), typeof(T)) : null);

    public static T[] CheckObjectArray<T>(IntPtr L, int pos) => CheckArray<T>(L, pos, ObjectAt);

    public static T[] ToObjectArray<T>(IntPtr L, int pos) => CheckObjectArray<T>(L, pos);

    // Integral numbers arrive as Lua integers (see lua_pushnumber); arrays go over as userdata, as in tolua.
    public static void Push(IntPtr L, byte[] b) => PushVar(Lua.FromIntPtr(L), b);
    public static void Push(IntPtr L, UnityEngine.Object o) => PushVar(Lua.FromIntPtr(L), o);
    public static void Push(IntPtr L, Array a) => PushObject(L, a);

    public static void PushObject(IntPtr L, object o)
    {
        Lua l = Lua.FromIntPtr(L);
        if (o == null)
            l.PushNil();
        else
            LuaState.From(L).translator.Push(l, o);
    }

    public static void PushSealed<T>(IntPtr L, T o) => PushObject(L, o);

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    public static int op_ToString(IntPtr L)
    {
        try
        {
            object o = ToObject(L, 1);
            LuaDLL.lua_pushstring(L, o == null ? "null" : o.ToString());
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
}

public static class TypeChecker
{
    static bool CheckType(Lua l, Type t, int pos) => t == typeof(object) || l.Type(pos) switch
    {
        LuaType.Nil or LuaType.None => !t.IsValueType,
        LuaType.Boolean => t == typeof(bool),
        LuaType.Number => t.IsPrimitive && t != typeof(bool),
        LuaType.String => t == typeof(string) || t == typeof(byte[]),
        LuaType.Table => t.IsArray || t == typeof(LuaTable),
        LuaType.Function => t == typeof(LuaFunction),
        LuaType.UserData => t.IsInstanceOfType(LuaState.From(l.Handle).translator.Get(l, pos)),
        _ => false,
    };

    public static bool CheckTypes<T1>(IntPtr L, int pos) => CheckType(Lua.FromIntPtr(L), typeof(T1), pos);
    public static bool CheckTypes<T1, T2>(IntPtr L, int pos) => CheckTypes<T1>(L, pos) && CheckTypes<T2>(L, pos + 1);
    public static bool CheckTypes<T1, T2, T3>(IntPtr L, int pos) => CheckTypes<T1, T2>(L, pos) && CheckTypes<T3>(L, pos + 2);
}
