/*
 * Builds a small resource folder of zipped bundles with a dependency list, then drives
 * ResourceManager through loads, unloads and its per-frame update. The tests check reference
 * counts on assets and bundles, the text and binary forms of the list, async callbacks, and when
 * idle bundles are closed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using UnityEngine;
using Xunit;

public class ResourceTests
{
    /// <summary>
    /// Bundle a holds icon and panel, each depending on common; bundle b holds common alone.
    /// </summary>
    const string Deps = "a=2\nicon:common\npanel:common\nb=1\ncommon\n";

    // A resource folder with bundle a (icon.png 8x4, panel.txt) and b (common.txt), the editor start.
    static ResourceManager Editor(ResourceManager rm = null)
    {
        // Only a fresh manager resets the player; the test with a started Lua state passes in
        // GameData's manager instead.
        if (rm == null) Player.Reset();
        Application.platform = RuntimePlatform.WindowsEditor;
        Config.resourcePath = TestGame.folder("StreamingAssets/_dependencies", Deps);
        string dir = Config.resourcePath + "/StreamingAssets/";
        Pack(dir + "a", ("icon.png", ImageConversion.EncodeToPNG(new Texture2D(8, 4))), ("panel.txt", "panel text"u8.ToArray()));
        Pack(dir + "b", ("common.txt", "common"u8.ToArray()));
        rm = rm ?? new ResourceManager();
        rm.reload();
        return rm;
    }

    /// <summary>
    /// Bundles here are zip archives with one entry per asset file.
    /// </summary>
    static void Pack(string path, params (string name, byte[] data)[] entries)
    {
        using var zip = new ZipArchive(File.Create(path), ZipArchiveMode.Create);
        foreach (var e in entries)
        {
            using var s = zip.CreateEntry(e.name).Open();
            s.Write(e.data);
        }
    }

    /// <summary>
    /// Each step calls Player.Frame(1) and then update; the closing test counts these steps as
    /// seconds.
    /// </summary>
    static void Run(ResourceManager rm, int seconds)
    {
        for (int i = 0; i != seconds; i++)
        {
            Player.Frame(1);
            rm.update();
        }
    }

    [Fact]
    public void LoadCountsReferencesOnAssetDependenciesAndBundles()
    {
        var rm = Editor();
        var icon = Assert.IsType<Sprite>(rm.load("icon"));
        Assert.Equal((8f, 4f), (icon.rect.width, icon.rect.height));
        Assert.Equal("panel text", Assert.IsType<TextAsset>(rm.load("panel")).text);
        // icon and panel both pull in common, so common and bundle b reach 2, as does bundle a
        // with its two assets.
        Assert.Equal((2, 2, 2), (rm.getAsset("common").cref, rm.getBundle("a").cref, rm.getBundle("b").cref));
        rm.unload("icon");
        Assert.Equal((1, 1, 1), (rm.getAsset("common").cref, rm.getBundle("a").cref, rm.getBundle("b").cref));
        Assert.Null(rm.getAsset("icon").obj);
        rm.clear();
        // clear destroys the texture; it compares equal to null through == although the reference
        // is still held.
        Assert.True(icon.texture == null);
        Assert.Equal("resource icon not found", Assert.Throws<Exception>(() => rm.load("icon")).Message);
    }

    [Fact]
    public void BinaryListOnDeviceGivesBackTheTextList()
    {
        var bin = Editor().serializeDependencies();
        Config.persistentPath = Config.resourcePath + "/StreamingAssets";
        File.WriteAllBytes(Config.persistentPath + "/_dependencies", bin);
        Application.platform = RuntimePlatform.Android;
        try
        {
            var rm = new ResourceManager();
            rm.reload();
            // Reading the binary list and writing it out again gives the same bytes.
            Assert.Equal(bin, rm.serializeDependencies());
            Assert.Equal("common", Assert.Single(rm.getAsset("panel").dependencies).name);
            Assert.Equal("panel text", Assert.IsType<TextAsset>(rm.load("panel")).text);
            Assert.Equal(1, rm.getBundle("b").cref);
        }
        finally
        {
            // platform is static, so it is put back for the other tests.
            Application.platform = RuntimePlatform.WindowsEditor;
        }
    }

    [Fact]
    public void DependencyOutsideAnyBundleFails()
    {
        var e = Assert.Throws<Exception>(() => new ResourceManager().loadFromDependencies("a=1\nicon:ghost\n"));
        Assert.Equal("resouse ghost is not defined any bundle", e.Message);
        var ms = new MemoryStream();
        var bw = new BinaryWriter(ms);
        bw.Write(1); bw.Write("a"); bw.Write(1); bw.Write("icon"); bw.Write("ghost");
        // The binary form fails on the unknown name with a KeyNotFoundException instead of the
        // text form's message.
        Assert.Throws<KeyNotFoundException>(() => new ResourceManager().deserializeDependencies(ms.ToArray()));
    }

    [Fact]
    public void LoadAsyncCallsBackFromUpdateOrAtOnceWhenLoaded()
    {
        var lua = TestGame.startLua("function start() end\nfunction update() end\nfunction onLoaded(obj) loaded = obj end");
        var rm = Editor(GameData.resourceManager);
        var f = lua.GetFunction("onLoaded");
        rm.loadAsync("panel", f);
        // The first request calls back only on the next frame; once panel is loaded, the second
        // calls back at once, and each call adds a reference.
        Assert.Equal(false, lua.DoString("return loaded ~= nil")[0]);
        TestGame.frames(1);
        Assert.Equal("panel text", Assert.IsType<TextAsset>(lua.DoString("return loaded")[0]).text);
        lua.DoString("loaded = nil");
        rm.loadAsync("panel", f);
        Assert.Equal(true, lua.DoString("return loaded ~= nil")[0]);
        Assert.Equal(2, rm.getAsset("panel").cref);
    }

    [Fact]
    public void BundleClosesAtTheScanAfter60sUnlessReferencedAgain()
    {
        var rm = Editor();
        // After the load and unload, the bundles are still open 60 steps later and closed at the
        // 61st, b included since only common held it.
        Run(rm, 2);
        var first = ((Sprite)rm.load("icon")).texture;
        rm.unload("icon");
        Run(rm, 60);
        Assert.NotNull(rm.getBundle("a").ab);
        Run(rm, 1);
        Assert.True(first == null);
        Assert.Equal((null, null), (rm.getBundle("a").ab, rm.getBundle("b").ab));
        var again = ((Sprite)rm.load("icon")).texture;
        Assert.True(again != null && again != first);
        var ab = rm.getBundle("a").ab;
        rm.unload("icon");
        // Loading again within the idle period keeps the same bundle open through the next 100
        // steps.
        Run(rm, 30);
        rm.load("icon");
        Run(rm, 100);
        Assert.Same(ab, rm.getBundle("a").ab);
        Assert.True(again != null);
    }
}
