// Stand-in for UnityEngine (Unity engine): AssetBundle, AsyncOperation, AssetBundleRequest,
// Resources. A bundle here is a zip archive whose entries are its assets: images load as
// Texture2D, anything else as TextAsset. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private Action<AsyncOperation> onCompleted;
        public bool isDone { get; private set; }
        public float progress { get { return isDone ? 1 : 0; } }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else onCompleted += value; }
            remove { onCompleted -= value; }
        }

        internal virtual void Finish()
        {
            isDone = true;
            onCompleted?.Invoke(this);
        }
    }

    // Done at the start of the next Player.Frame.
    public class AssetBundleRequest : AsyncOperation
    {
        internal AssetBundle bundle;
        internal string assetName;
        internal Type type;
        public Object asset { get; private set; }
        public Object[] allAssets { get { return asset == null ? new Object[0] : new[] { asset }; } }

        internal override void Finish()
        {
            asset = Object.Alive(bundle) ? bundle.LoadAsset(assetName, type) : null;
            base.Finish();
        }
    }

    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromMemory(byte[] binary) { return LoadFromMemory(binary, 0); }
        public static AssetBundle LoadFromMemory(byte[] binary, uint crc)
        {
            var ab = new AssetBundle();
            try
            {
                using (var zip = new ZipArchive(new MemoryStream(binary), ZipArchiveMode.Read))
                {
                    foreach (var e in zip.Entries)
                    {
                        if (e.FullName.EndsWith("/")) continue;
                        var ms = new MemoryStream();
                        using (var s = e.Open()) s.CopyTo(ms);
                        ab.names.Add(e.FullName);
                        ab.entries[e.FullName] = ms.ToArray();
                    }
                }
            }
            catch (Exception e) when (e is InvalidDataException || e is ArgumentException || e is IOException)
            {
                Debug.LogError("Failed to decompress data for the AssetBundle 'Memory'.");
                return null;
            }
            loaded.Add(ab);
            return ab;
        }

        public static AssetBundle LoadFromFile(string path)
        {
            var ab = File.Exists(path) ? LoadFromMemory(File.ReadAllBytes(path)) : null;
            if (ab != null) ab.m_Name = Path.GetFileName(path);
            return ab;
        }

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles() { return loaded.ToArray(); }

        public static void UnloadAllAssetBundles(bool unloadAllObjects)
        {
            foreach (var ab in loaded.ToArray()) ab.Unload(unloadAllObjects);
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in assets.Values) DestroyImmediate(o);
            assets.Clear();
            loaded.Remove(this);
            destroyed = true;
        }

        public string[] GetAllAssetNames() { return names.ToArray(); }
        public bool Contains(string name) { return Match(name) != null; }

        // By entry path or file name, with or without the extension, ignoring case.
        private string Match(string n)
        {
            foreach (var k in names)
            {
                string f = Path.GetFileName(k);
                if (Same(k, n) || Same(f, n) || Same(Path.ChangeExtension(k, null), n) || Same(Path.GetFileNameWithoutExtension(k), n)) return k;
            }
            return null;
        }
        private static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return LoadAsset(name, typeof(T)) as T; }
        public Object LoadAsset(string name, Type type)
        {
            string k = name == null ? null : Match(name);
            if (k == null) return null;
            if (!assets.TryGetValue(k, out var o) || !Alive(o)) assets[k] = o = Decode(k);
            return type.IsInstanceOfType(o) ? o : null;
        }

        public Object[] LoadAllAssets()
        {
            var r = new List<Object>();
            foreach (var k in names) r.Add(LoadAsset(k));
            return r.ToArray();
        }

        public AssetBundleRequest LoadAssetAsync(string name) { return LoadAssetAsync(name, typeof(Object)); }
        public AssetBundleRequest LoadAssetAsync<T>(string name) { return LoadAssetAsync(name, typeof(T)); }
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            var r = new AssetBundleRequest { bundle = this, assetName = name, type = type };
            Player.operations.Add(r);
            return r;
        }

        private Object Decode(string k)
        {
            string ext = Path.GetExtension(k).ToLowerInvariant(), name = Path.GetFileNameWithoutExtension(k);
            if (ext == ".png" || ext == ".jpg" || ext == ".jpeg" || ext == ".tga" || ext == ".exr")
            {
                var t = new Texture2D(2, 2);
                if (t.LoadImage(entries[k])) { t.name = name; return t; }
                DestroyImmediate(t);
            }
            return new TextAsset(name, entries[k]);
        }
    }

    // There are no resources in this build.
    public static class Resources
    {
        public static Object Load(string path) { return null; }
        public static Object Load(string path, Type systemTypeInstance) { return null; }
        public static T Load<T>(string path) where T : Object { return null; }
    }
}
