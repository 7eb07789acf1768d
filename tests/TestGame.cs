using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using LuaInterface;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, on scripts a test writes, and runs frames.
/// </summary>
public static class TestGame
{
    public static readonly string persistent = Path.Combine(Path.GetTempPath(), "persistent");

    public static void frames(int n, float dt = 1 / 60f)
    {
        for (int i = 0; i != n; ++i)
        {
            Player.Frame(dt);
        }
    }

    /// <summary>
    /// A new folder holding the given files, names relative to it.
    /// </summary>
    public static string folder(params string[] namesAndTexts)
    {
        string dir = Path.Combine(Path.GetTempPath(), "gametest", Path.GetRandomFileName());
        for (int i = 0; i + 1 < namesAndTexts.Length; i += 2)
        {
            string file = Path.Combine(dir, namesAndTexts[i]);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, namesAndTexts[i + 1]);
        }
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>
    /// The editor start with luaMain.lua (and any other scripts) from a test folder; returns the
    /// Lua state that LuaManager made, once luaMain's start has run.
    /// </summary>
    public static LuaState startLua(string luaMain, params string[] others)
    {
        Player.Reset();
        Program.start(new string[0]);
        string[] files = new string[others.Length + 2];
        files[0] = "luaMain.lua";
        files[1] = luaMain;
        others.CopyTo(files, 2);
        Config.luaPath = folder(files);
        frames(4);
        return GameData.root.GetComponent<LuaLooper>().luaState;
    }

    /// <summary>
    /// A packed build in a new folder, as the device start reads it: _scripts holding the given
    /// scripts (name, text pairs) and an empty _dependencies.
    /// </summary>
    public static string packedBuild(params string[] namesAndTexts)
    {
        var scripts = new Dictionary<string, byte[]>();
        for (int i = 0; i + 1 < namesAndTexts.Length; i += 2)
        {
            scripts[namesAndTexts[i]] = Encoding.UTF8.GetBytes(namesAndTexts[i + 1]);
        }
        var ms = new MemoryStream();
        new BinaryFormatter().Serialize(ms, scripts);
        string dir = folder();
        File.WriteAllBytes(dir + "/_scripts", Zipper.encode(ms.ToArray()));
        File.WriteAllBytes(dir + "/_dependencies", new ResourceManager().serializeDependencies());
        return dir;
    }
}
