// Stand-in for UnityEngine (Unity engine): AssetBundle, AsyncOperation, AssetBundleRequest,
// Resources. A bundle here is a zip archive whose entries are its assets: images (.png, .jpg,
// .tga, .exr) load as Texture2D, anything else as TextAsset. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine;

public class AsyncOperation : YieldInstruction
{
    public bool isDone { get; private set; }
    internal virtual void Finish() => isDone = true;
}

// Done at the start of the next Player.Frame.
public class AssetBundleRequest : AsyncOperation
{
    internal AssetBundle bundle;
    internal string assetName;
    public Object asset { get; private set; }

    internal override void Finish()
    {
        asset = bundle ? bundle.LoadAsset(assetName) : null;
        base.Finish();
    }
}

public class AssetBundle : Object
{
    private static readonly List<AssetBundle> loaded = new List<AssetBundle>();
    private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
    private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

    public static AssetBundle LoadFromMemory(byte[] binary)
    {
        var ab = new AssetBundle();
        try
        {
            using var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read);
            foreach (var e in zip.Entries)
            {
                if (e.FullName.EndsWith("/")) continue;
                var ms = new MemoryStream();
                using (var s = e.Open()) s.CopyTo(ms);
                ab.entries[e.FullName] = ms.ToArray();
            }
        }
        catch (Exception e) when (e is InvalidDataException || e is IOException || e is ArgumentException)
        {
            Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
            return null;
        }
        // The same data can be loaded again here; Unity refuses a second bundle with the same
        // files while the first is loaded, logs an error and returns null.
        loaded.Add(ab);
        return ab;
    }

    public static void UnloadAllAssetBundles(bool unloadAllObjects) { foreach (var ab in loaded.ToArray()) ab.Unload(unloadAllObjects); }

    public void Unload(bool unloadAllLoadedObjects)
    {
        if (unloadAllLoadedObjects) foreach (var o in assets.Values) DestroyImmediate(o);
        assets.Clear();
        loaded.Remove(this);
        destroyed = true;
    }

    // By entry path or file name, with or without the extension, ignoring case.
    public Object LoadAsset(string name)
    {
        // A null name gives null here, where Unity's LoadAsset throws.
        foreach (var k in entries.Keys)
        {
            string f = Path.GetFileName(k);
            if (!Same(k, name) && !Same(f, name) && !Same(Path.ChangeExtension(k, null), name) && !Same(Path.ChangeExtension(f, null), name)) continue;
            if (!assets.TryGetValue(k, out var o) || !o) assets[k] = o = Decode(k);
            return o;
        }
        return null;
    }

    private static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    public AssetBundleRequest LoadAssetAsync(string name)
    {
        var r = new AssetBundleRequest { bundle = this, assetName = name };
        Player.operations.Add(r);
        return r;
    }

    private Object Decode(string k)
    {
        string name = Path.GetFileNameWithoutExtension(k);
        if (Array.IndexOf(new[] { ".png", ".jpg", ".jpeg", ".tga", ".exr" }, Path.GetExtension(k).ToLowerInvariant()) >= 0)
        {
            var t = new Texture2D(2, 2);
            if (t.LoadImage(entries[k]))
            {
                t.name = name;
                return t;
            }
        }
        return new TextAsset(name, entries[k]);
    }
}

// There are no resources in this build.
public static class Resources
{
    /// <summary>
    /// Always null here; Unity's Resources.Load returns the asset at that path under a Resources
    /// folder.
    /// </summary>
    public static T Load<T>(string path) where T : Object => null;
}
