// Stand-in for tolua (LuaInterface): LuaState on KeraLua's real Lua 5.4 — modules/classes, script
// loading (search paths in editor builds, GameData.luaManager.getBuffer in device builds). Not tolua.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using KeraLua;
using UnityEngine;

namespace LuaInterface;

public class LuaState : IDisposable
{
    // Lua side: the wrapper that raises a C# function's error after it returned, class
    // metatables, the weak userdata cache, the searcher and print.
    const string Boot = @"
local ERR, gc, load_cs, print_cs = ...
local rawget, rawequal, error, type = rawget, rawequal, error, type
local H = {}
local function check(ok, ...)
  if rawequal(ok, ERR) then error((...), 2) end
  return ok, ...
end
function H.wrap(f) return function(...) return check(f(...)) end end
H.cache = setmetatable({}, { __mode = 'v' })
H.plain = { ['.cs'] = true, __gc = gc }
function H.class(cls, base)
  cls['.cs'] = true; cls['.get'] = {}; cls['.set'] = {}; cls['.base'] = base; cls.__gc = gc
  cls.__index = function(self, k)
    local c = cls
    repeat
      local v = rawget(c, k)
      if v ~= nil then return v end
      local g = rawget(c, '.get')[k]
      if g then return g(self) end
      c = rawget(c, '.base')
    until not c
  end
  cls.__newindex = function(self, k, v)
    local c = cls
    repeat
      local s = rawget(c, '.set')[k]
      if s then return s(self, v) end
      if rawget(c, '.get')[k] then error('field or property ' .. tostring(k) .. ' is read-only', 2) end
      c = rawget(c, '.base')
    until not c
    error('field or property ' .. tostring(k) .. ' does not exist', 2)
  end
  if base then setmetatable(cls, { __index = base }) end
end
function H.endclass(cls)
  local base = rawget(cls, '.base')
  for _, m in ipairs({ '__tostring', '__eq' }) do
    if base and rawget(cls, m) == nil then cls[m] = rawget(base, m) end
  end
end
function H.get(t, k) return t[k] end
function H.set(t, k, v) t[k] = v end
function H.find(name)
  local v = _G
  for p in string.gmatch(name, '[^%.]+') do
    if type(v) ~= 'table' then return nil end
    v = v[p]
  end
  return v
end
function H.trace(m) return { tostring(m), debug.traceback('', 2) } end
local searchers = package.searchers
for i = #searchers, 2, -1 do searchers[i] = nil end
searchers[2] = function(name)
  local f, msg = load_cs(name)
  if rawequal(f, ERR) then error(msg, 3) end
  return f, name
end
print = function(...)
  local t = table.pack(...)
  for i = 1, t.n do t[i] = tostring(t[i]) end
  print_cs(table.concat(t, '\t'))
end
return H
";
    static readonly Dictionary<Lua, LuaState> states = new Dictionary<Lua, LuaState>();
    // Delegates handed to native code stay alive here (one per C# function).
    static readonly Dictionary<LuaCSFunction, KeraLua.LuaFunction> keep = new Dictionary<LuaCSFunction, KeraLua.LuaFunction>();
    static readonly LuaCSFunction gcFunction = Collect, loadFunction = LoadScript, printFunction = Print;

    internal Lua L;
    internal int helperRef;
    internal readonly ObjectTranslator translator;
    readonly List<string> searchPaths = new List<string>();

    public LuaState()
    {
        L = new Lua(true);
        L.Encoding = Encoding.UTF8;
        states[L] = this;
        translator = new ObjectTranslator(this);
        if (L.LoadString(Boot, "=tolua") != LuaStatus.OK)
            throw new LuaException(L.ToString(-1, false));
        L.PushLightUserData(LuaDLL.ErrorMarker);
        PushRaw(gcFunction);
        PushRaw(loadFunction);
        PushRaw(printFunction);
        if (L.PCall(4, 1, 0) != LuaStatus.OK)
            throw new LuaException(L.ToString(-1, false));
        helperRef = L.Ref(LuaRegistry.Index);
        translator.Init();
    }

    internal static LuaState From(IntPtr p) => states[Lua.FromIntPtr(p).MainThread ?? Lua.FromIntPtr(p)];

    void PushRaw(LuaCSFunction fn)
    {
        KeraLua.LuaFunction kf;
        if (!keep.TryGetValue(fn, out kf))
            keep[fn] = kf = new KeraLua.LuaFunction(fn);
        L.PushCFunction(kf);
    }

    // Pushes a C# function inside its Lua wrapper closure.
    internal void PushFunction(LuaCSFunction fn)
    {
        PushHelper("wrap");
        PushRaw(fn);
        CallHelper(1, 1);
    }

    internal void PushHelper(string name)
    {
        L.CheckStack(8);
        L.RawGetInteger(LuaRegistry.Index, helperRef);
        L.PushString(name);
        L.RawGet(-2);
        L.Remove(-2);
    }

    // Calls the helper pushed below nargs arguments (protected).
    internal void CallHelper(int nargs, int nresults)
    {
        if (L.PCall(nargs, nresults, 0) != LuaStatus.OK)
        {
            string msg = ToLua.ToStr(L, -1);
            L.Pop(1);
            throw new LuaException(msg);
        }
    }

    // Calls the function under nargs arguments with pcall and a traceback; returns its results.
    internal object[] PCall(int nargs, int top)
    {
        PushHelper("trace");
        L.Insert(top + 1);
        LuaStatus status = L.PCall(nargs, -1, top + 1);
        if (status != LuaStatus.OK)
        {
            string msg = ToLua.ToStr(L, -1), trace = null;
            if (L.Type(-1) == LuaType.Table)
            {
                L.RawGetInteger(-1, 1);
                L.RawGetInteger(-2, 2);
                msg = ToLua.ToStr(L, -2);
                trace = ToLua.ToStr(L, -1);
            }
            L.SetTop(top);
            throw new LuaException(msg ?? "error object is not a string", trace);
        }
        int n = L.GetTop() - top - 1;
        object[] results = new object[n];
        for (int i = 0; i < n; i++)
            results[i] = ToLua.ToVar(L, top + 2 + i);
        L.SetTop(top);
        return results;
    }

    /// <summary>
    /// Empty in this stub, because the constructor already boots the state; tolua's Start is where
    /// its base Lua libraries get opened.
    /// </summary>
    public void Start() { }

    /// <summary>
    /// Takes any non-empty path, rooted or not, and skips null, empty and duplicate paths without a
    /// word; tolua's AddSearchPath throws for a path that is not a full path.
    /// </summary>
    public void AddSearchPath(string path)
    {
        if (!string.IsNullOrEmpty(path) && !searchPaths.Contains(path))
            searchPaths.Add(path);
    }

    static string Normalize(string name) => (name.EndsWith(".lua") ? name[..^4] : name).Replace('.', '/') + ".lua";

    string FindFile(string name)
    {
        if (Path.IsPathRooted(name) && File.Exists(name))
            return name;
        string file = Normalize(name);
        foreach (string dir in searchPaths)
        {
            string full = dir.Contains("?") ? dir.Replace("?.lua", file).Replace("?", file) : Path.Combine(dir, file);
            if (File.Exists(full))
                return full;
        }
        return null;
    }

    // The script's bytes, or null when it is absent from the search paths (editor builds);
    // device builds read through LuaManager.getBuffer, whose exception tells a missing script.
    byte[] ReadScript(string name, out string chunk)
    {
        if (GameData.debug)
        {
            string path = FindFile(name);
            chunk = "@" + path;
            return path == null ? null : File.ReadAllBytes(path);
        }
        chunk = "@" + Normalize(name);
        return GameData.luaManager.getBuffer(name);
    }

    static byte[] StripBom(byte[] b) => b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? b[3..] : b;

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int LoadScript(IntPtr p)
    {
        try
        {
            LuaState state = From(p);
            Lua l = Lua.FromIntPtr(p);
            string name = ToLua.ToStr(l, 1);
            byte[] bytes = state.ReadScript(name, out string chunk);
            if (bytes == null)
            {
                LuaDLL.lua_pushstring(p, "\n\tno file '" + Normalize(name) + "' in the search paths");
                return 1;
            }
            if (l.LoadBuffer(StripBom(bytes), chunk) != LuaStatus.OK)
                return LuaDLL.luaL_throw(p, ToLua.ToStr(l, -1));
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(p, e);
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Print(IntPtr p)
    {
        try
        {
            Debug.Log(ToLua.ToStr(Lua.FromIntPtr(p), 1));
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        return 0;
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int Collect(IntPtr p)
    {
        try
        {
            From(p).translator.Free(Lua.FromIntPtr(p), 1);
        }
        catch (Exception)
        {
        }
        return 0;
    }

    object[] Run(byte[] bytes, string chunk)
    {
        int top = L.GetTop();
        if (L.LoadBuffer(StripBom(bytes), chunk) != LuaStatus.OK)
        {
            string msg = ToLua.ToStr(L, -1);
            L.SetTop(top);
            throw new LuaException(msg);
        }
        return PCall(0, top);
    }

    public object[] DoString(string chunk, string chunkName = "LuaState.cs")
    {
        return Run(Encoding.UTF8.GetBytes(chunk), "=" + chunkName);
    }

    public object[] DoFile(string fileName)
    {
        byte[] bytes;
        string chunk;
        try
        {
            bytes = ReadScript(fileName, out chunk);
        }
        catch (Exception e)
        {
            throw new LuaException(e.Message);
        }
        if (bytes == null)
            throw new LuaException(string.Format("lua script {0} not found in the search paths", Normalize(fileName)));
        return Run(bytes, chunk);
    }

    public object[] Require(string fileName)
    {
        int top = L.GetTop();
        L.GetGlobal("require");
        LuaDLL.lua_pushstring(L.Handle, fileName);
        return PCall(1, top);
    }

    // A global (dotted names allowed) through protected lookups; null unless it has that Lua type.
    object Find(string name, LuaType type)
    {
        int top = L.GetTop();
        PushHelper("find");
        LuaDLL.lua_pushstring(L.Handle, name);
        CallHelper(1, 1);
        object o = L.Type(-1) == type ? ToLua.ToVar(L, -1) : null;
        L.SetTop(top);
        return o;
    }

    public LuaFunction GetFunction(string name) => Find(name, LuaType.Function) as LuaFunction;

    public LuaTable GetTable(string name) => Find(name, LuaType.Table) as LuaTable;

    public void LuaGetField(int idx, string name) => L.GetField(idx, name);

    public void LuaSetField(int idx, string name) => L.SetField(idx, name);

    public void LuaSetTop(int top) => L.SetTop(top);

    // Runs an opener (e.g. luaopen_cjson) and leaves the values it returns on the stack.
    public void OpenLibs(LuaCSFunction open)
    {
        int top = L.GetTop();
        int n = open(L.Handle);
        if (n > 0 && L.Type(-n) == LuaType.LightUserData && L.ToUserData(-n) == LuaDLL.ErrorMarker)
        {
            string msg = ToLua.ToStr(L, -n + 1);
            L.SetTop(top);
            throw new LuaException(msg);
        }
        while (L.GetTop() > top + n)
            L.Remove(top + 1);
    }

    // Registration: the table being filled is on top of the Lua stack.
    public void BeginModule(string name)
    {
        if (name == null)
        {
            L.PushGlobalTable();
            return;
        }
        PushSubTable(name);
    }

    public void EndModule() => L.Pop(1);

    void PushSubTable(string name)
    {
        L.PushString(name);
        if (L.RawGet(-2) != LuaType.Table)
        {
            L.Pop(1);
            L.NewTable();
            L.PushString(name);
            L.PushCopy(-2);
            L.RawSet(-4);
        }
    }

    public void BeginClass(Type t, Type baseType, string name = null)
    {
        PushSubTable(name ?? t.Name);
        PushHelper("class");
        L.PushCopy(-2);
        translator.PushClass(L, baseType);
        CallHelper(2, 0);
        L.PushCopy(-1);
        translator.AddClass(t, L.Ref(LuaRegistry.Index));
    }

    public void EndClass()
    {
        PushHelper("endclass");
        L.PushCopy(-2);
        CallHelper(1, 0);
        L.Pop(1);
    }

    public void BeginStaticLibs(string name) => PushSubTable(name);

    public void EndStaticLibs() => L.Pop(1);

    public void RegFunction(string name, LuaCSFunction func)
    {
        L.PushString(name);
        PushFunction(func);
        L.RawSet(-3);
    }

    public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
    {
        RegAccessor(".get", name, get);
        RegAccessor(".set", name, set);
    }

    void RegAccessor(string table, string name, LuaCSFunction fn)
    {
        if (fn == null)
            return;
        L.PushString(table);
        L.RawGet(-2);
        L.PushString(name);
        PushFunction(fn);
        L.RawSet(-3);
        L.Pop(1);
    }

    public void Dispose()
    {
        if (L == null)
            return;
        states.Remove(L);
        L.Dispose();
        L = null;
    }
}

/// <summary>
/// Holds only the state in this stub; tolua's LuaLooper also forwards Unity's Update, LateUpdate
/// and FixedUpdate to Lua.
/// </summary>
public class LuaLooper : MonoBehaviour
{
    public LuaState luaState;
}
