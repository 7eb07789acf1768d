// Stand-in for tolua (LuaInterface): ToLua/TypeChecker marshalling between C# and KeraLua's Lua 5.4,
// objects as userdata holding an index into the state's object table. Not tolua.
// Check* helpers throw C# exceptions (the wraps' catch hands them to toluaL_exception); they
// only use raw Lua API calls, which never raise Lua errors.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    internal class ObjectTranslator
    {
        readonly LuaState state;
        readonly List<object> objects = new List<object>();
        readonly Stack<int> free = new Stack<int>();
        readonly Dictionary<object, int> index = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<Type, int> classes = new Dictionary<Type, int>();
        readonly Dictionary<Type, int> metaOf = new Dictionary<Type, int>();
        int cacheRef, plainRef;

        public ObjectTranslator(LuaState state)
        {
            this.state = state;
        }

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

        internal static LuaException ArgError(Lua l, int pos, string expected)
        {
            return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", pos, expected, TypeName(l, pos)));
        }

        static object ObjectAt(Lua l, int pos)
        {
            return LuaState.From(l.Handle).translator.Get(l, pos);
        }

        // Any Lua value as C#: numbers as double, tables/functions as references, userdata as objects.
        internal static object ToVar(Lua l, int pos)
        {
            switch (l.Type(pos))
            {
                case LuaType.Boolean:
                    return l.ToBoolean(pos);
                case LuaType.Number:
                    return l.ToNumber(pos);
                case LuaType.String:
                    return ToStr(l, pos);
                case LuaType.Table:
                    l.PushCopy(pos);
                    return new LuaTable(LuaState.From(l.Handle), l.Ref(LuaRegistry.Index));
                case LuaType.Function:
                    l.PushCopy(pos);
                    return new LuaFunction(LuaState.From(l.Handle), l.Ref(LuaRegistry.Index));
                case LuaType.UserData:
                    return ObjectAt(l, pos);
                default:
                    return null;
            }
        }

        internal static void PushVar(Lua l, object o)
        {
            l.CheckStack(4);
            switch (o)
            {
                case null:
                    l.PushNil();
                    break;
                case bool b:
                    l.PushBoolean(b);
                    break;
                case string s:
                    l.PushBuffer(Encoding.UTF8.GetBytes(s));
                    break;
                case byte[] bytes:
                    l.PushBuffer(bytes);
                    break;
                case LuaBaseRef r:
                    r.Push(l);
                    break;
                case UnityEngine.Object u:
                    if (u == null)
                        l.PushNil();
                    else
                        LuaState.From(l.Handle).translator.Push(l, o);
                    break;
                case sbyte or byte or short or ushort or int or uint or long or char:
                    l.PushInteger(Convert.ToInt64(o));
                    break;
                case ulong or float or double or decimal:
                    LuaDLL.lua_pushnumber(l.Handle, Convert.ToDouble(o));
                    break;
                default:
                    LuaState.From(l.Handle).translator.Push(l, o);
                    break;
            }
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaDLL.lua_gettop(L);
            if (n != count)
                throw new LuaException(string.Format("no overload for method takes '{0}' arguments", n));
        }

        public static object ToObject(IntPtr L, int pos)
        {
            return ObjectAt(Lua.FromIntPtr(L), pos);
        }

        public static object CheckObject<T>(IntPtr L, int pos)
        {
            return CheckObject(L, pos, typeof(T));
        }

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

        // A Lua table (elements 1..n) or a pushed C# array.
        static T[] CheckArray<T>(IntPtr L, int pos, Func<Lua, int, T> element)
        {
            Lua l = Lua.FromIntPtr(L);
            LuaType t = l.Type(pos);
            if (t == LuaType.Nil || t == LuaType.None)
                return null;
            if (t == LuaType.Table)
            {
                int n = (int)l.RawLen(pos);
                T[] a = new T[n];
                l.CheckStack(2);
                for (int i = 0; i < n; i++)
                {
                    l.RawGetInteger(pos, i + 1);
                    try
                    {
                        a[i] = element(l, l.GetTop());
                    }
                    finally
                    {
                        l.Pop(1);
                    }
                }
                return a;
            }
            if (ObjectAt(l, pos) is T[] arr)
                return arr;
            throw ArgError(l, pos, typeof(T).Name + "[]");
        }

        public static string[] CheckStringArray(IntPtr L, int pos)
        {
            return CheckArray(L, pos, (l, i) =>
            {
                string s = ToStr(l, i);
                if (s == null && !l.IsNil(i))
                    throw ArgError(l, pos, "string[]");
                return s;
            });
        }

        public static T[] CheckNumberArray<T>(IntPtr L, int pos)
        {
            return CheckArray(L, pos, (l, i) =>
            {
                if (!l.IsNumber(i))
                    throw ArgError(l, pos, typeof(T).Name + "[]");
                return (T)Convert.ChangeType(l.ToNumber(i), typeof(T));
            });
        }

        public static T[] CheckObjectArray<T>(IntPtr L, int pos)
        {
            return CheckArray(L, pos, (l, i) =>
            {
                object o = ObjectAt(l, i);
                if (o is T v)
                    return v;
                if (l.IsNil(i))
                    return default(T);
                throw ArgError(l, pos, typeof(T).Name + "[]");
            });
        }

        public static T[] ToObjectArray<T>(IntPtr L, int pos)
        {
            return CheckObjectArray<T>(L, pos);
        }

        public static void Push(IntPtr L, byte[] b)
        {
            PushVar(Lua.FromIntPtr(L), b);
        }

        public static void Push(IntPtr L, string s)
        {
            PushVar(Lua.FromIntPtr(L), s);
        }

        public static void Push(IntPtr L, bool b)
        {
            LuaDLL.lua_pushboolean(L, b);
        }

        public static void Push(IntPtr L, int n)
        {
            LuaDLL.lua_pushinteger(L, n);
        }

        public static void Push(IntPtr L, long n)
        {
            LuaDLL.lua_pushinteger(L, n);
        }

        public static void Push(IntPtr L, float n)
        {
            LuaDLL.lua_pushnumber(L, n);
        }

        public static void Push(IntPtr L, double n)
        {
            LuaDLL.lua_pushnumber(L, n);
        }

        public static void Push(IntPtr L, UnityEngine.Object o)
        {
            PushVar(Lua.FromIntPtr(L), o);
        }

        // Arrays go over as userdata (the C# array itself), as tolua does.
        public static void Push(IntPtr L, Array a)
        {
            PushObject(L, a);
        }

        public static void Push(IntPtr L, object o)
        {
            PushVar(Lua.FromIntPtr(L), o);
        }

        public static void PushObject(IntPtr L, object o)
        {
            Lua l = Lua.FromIntPtr(L);
            if (o == null)
                l.PushNil();
            else
                LuaState.From(L).translator.Push(l, o);
        }

        public static void PushSealed<T>(IntPtr L, T o)
        {
            PushObject(L, o);
        }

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
        static bool CheckType(Lua l, Type t, int pos)
        {
            if (t == typeof(object))
                return true;
            switch (l.Type(pos))
            {
                case LuaType.Nil:
                case LuaType.None:
                    return !t.IsValueType;
                case LuaType.Boolean:
                    return t == typeof(bool);
                case LuaType.Number:
                    return t.IsPrimitive && t != typeof(bool);
                case LuaType.String:
                    return t == typeof(string) || t == typeof(byte[]);
                case LuaType.Table:
                    return t.IsArray || t == typeof(LuaTable);
                case LuaType.Function:
                    return t == typeof(LuaFunction);
                case LuaType.UserData:
                    return t.IsInstanceOfType(LuaState.From(l.Handle).translator.Get(l, pos));
                default:
                    return false;
            }
        }

        public static bool CheckTypes<T1>(IntPtr L, int pos)
        {
            return CheckType(Lua.FromIntPtr(L), typeof(T1), pos);
        }

        public static bool CheckTypes<T1, T2>(IntPtr L, int pos)
        {
            return CheckTypes<T1>(L, pos) && CheckType(Lua.FromIntPtr(L), typeof(T2), pos + 1);
        }

        public static bool CheckTypes<T1, T2, T3>(IntPtr L, int pos)
        {
            return CheckTypes<T1, T2>(L, pos) && CheckType(Lua.FromIntPtr(L), typeof(T3), pos + 2);
        }
    }
}
