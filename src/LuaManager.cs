/*
 * Hosts the Lua runtime in three steps. reload builds a fresh state, registers the cjson module,
 * chooses where scripts come from and attaches a LuaLooper. start then runs luaMain.lua and calls
 * its global start function. update calls the global update function on each call. In debug,
 * scripts are found through on-disk search paths; otherwise they come from an in-memory dictionary
 * that getBuffer looks up by module name.
 */
using LuaInterface;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

public class LuaManager
{
    private LuaState lua;
    private LuaLooper looper;
    private LuaFunction onStart;
    private LuaFunction onUpdate;
    private Dictionary<string, byte[]> buffers;

    public void reload()
    {
        try
        {
            lua = new LuaState();
            // Pushes the registry's _LOADED table, opens cjson and stores it there under cjson, so
            // requiring it finds it already loaded; SetTop(0) then clears the stack.
            lua.LuaGetField(LuaIndexes.LUA_REGISTRYINDEX, "_LOADED");
            lua.OpenLibs(LuaDLL.luaopen_cjson);
            lua.LuaSetField(-2, "cjson");
            lua.LuaSetTop(0);
            if (GameData.debug)
            {
                lua.AddSearchPath(Config.luaPath);
                lua.AddSearchPath(Config.luaPath + "/framework");
                lua.AddSearchPath(Config.luaPath + "/framework/tolua");
            }
            else
            {
                loadBuffers();
                // getBuffer tries these prefixes in order: archive root, then framework/, then
                // framework/tolua/.
                paths.Add("");
                paths.Add("framework/");
                paths.Add("framework/tolua/");
            }
            LuaBinder.Bind(lua);
            DelegateFactory.Init();
            lua.Start();
            looper = GameData.root.gameObject.AddComponent<LuaLooper>();
            looper.luaState = lua;
        }
        catch (Exception e)
        {
            onUpdate = null;
            Logger.logError("error in lua loading : " + e.Message + "\n" + e.StackTrace);
            throw e;
        }
    }

    public void update()
    {
        if (onUpdate != null)
        {
            try
            {
                onUpdate.Call();
            }
            catch (Exception e)
            {
                // Any failure clears onUpdate so later update calls do nothing; the exception is
                // logged and rethrown.
                onUpdate = null;
                Logger.logError("error in lua running : " + e.Message + "\n" + e.StackTrace);
                throw e;
            }
        }
    }

    private List<string> paths = new List<string>();

    public byte[] getBuffer(string file)
    {
        // Any .lua text is removed, dots become slashes and .lua is appended, so framework.util
        // becomes framework/util.lua. A name missing under every prefix throws.
        file = file.Replace(".lua", "").Replace('.', '/') + ".lua";
        foreach (string path in paths)
        {
            string realPath = path + file;
            if (buffers.ContainsKey(realPath))
                return buffers[realPath];
        }
        throw new Exception(string.Format("lua script {0} not found", file));
    }

    public void start()
    {
        lua.DoFile("luaMain.lua");
        onStart = lua.GetFunction("start");
        onUpdate = lua.GetFunction("update");
        Logger.log("lua start");
        if (onStart != null)
        {
            try
            {
                onStart.Call();
            }
            catch (Exception e)
            {
                onUpdate = null;
                Logger.logError("error in lua starting : " + e.Message + "\n" + e.StackTrace);
                throw e;
            }
        }
    }

    public void loadBuffers()
    {
        // Reads _scripts, undoes Zipper's LZMA encoding and deserializes a map from script path to
        // file bytes; a result of any other type leaves buffers null.
        byte[] cache = File.ReadAllBytes(Config.persistentPath + "/_scripts");
        BinaryFormatter formatter = new BinaryFormatter();
        MemoryStream ms = new MemoryStream(Zipper.decode(cache));
        buffers = formatter.Deserialize(ms) as Dictionary<string, byte[]>;
    }
}
