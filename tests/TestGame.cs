using System.IO;
using LuaInterface;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, on scripts a test writes, and runs frames.
/// </summary>
public static class TestGame
{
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
}
