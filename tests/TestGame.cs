using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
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
    /// Frames until the condition holds, for at most 2 s: sockets and file copies work on other
    /// threads, so real time passes too.
    /// </summary>
    public static bool framesUntil(Func<bool> done, float dt = 1 / 60f)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < 2000)
        {
            Player.Frame(dt);
            Thread.Sleep(2);
        }
        return done();
    }

    /// <summary>
    /// The device start on the packed build in dir. Root is destroyed while the platform is still
    /// Android, so that its OnDestroy closes the device log; then the platform is the editor's again.
    /// </summary>
    public static void device(string dir, Action<GameObject> run)
    {
        Player.Reset();
        GameObject root = Program.start(new[] { "Android", dir, persistent });
        try
        {
            run(root);
        }
        finally
        {
            Player.Reset();
            Application.platform = RuntimePlatform.WindowsEditor;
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
